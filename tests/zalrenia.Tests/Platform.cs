using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace zalrenia.Tests
{
    /// <summary>
    /// The server stand-in on a free loopback port, with Identify.Url pointed at it, and MainForm run
    /// as Program runs it. Lines holds what the server printed, Printed what the web view printed.
    /// </summary>
    public sealed class Platform : IDisposable
    {
        private static readonly TimeSpan Patience = TimeSpan.FromSeconds(60);
        private readonly List<string> lines = new List<string>();
        private readonly StringWriter console = new StringWriter();
        private readonly TextWriter consoleBefore = Console.Out;
        private readonly Process server;

        public Platform()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // This assembly is in tests/zalrenia.Tests/bin/<Configuration>/net48, the server in
            // stubs/Server/bin/<Configuration>/net10.0.
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            string configuration = new DirectoryInfo(bin).Parent.Name;
            string dll = Path.Combine(bin, "../../../../../stubs/Server/bin", configuration, "net10.0/Server.dll");
            server = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls http://127.0.0.1:{port}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            server.OutputDataReceived += (sender, e) => { lock (lines) lines.Add(e.Data); };
            server.BeginOutputReadLine();
            var waited = Stopwatch.StartNew();
            while (!Saw("Now listening") && waited.Elapsed < Patience)
            {
                Thread.Sleep(50);
            }
            Identify.Url = "127.0.0.1:" + port;
            Identify.logFileName = Path.Combine(Path.GetTempPath(), "zalrenia-test-" + port, "log.txt");
            Console.SetOut(TextWriter.Synchronized(console));
        }

        public List<string> Lines
        {
            get { lock (lines) return lines.ToList(); }
        }

        public List<string> Printed
        {
            get { return console.ToString().Split('\n').Where(line => line.StartsWith("EO print:")).ToList(); }
        }

        public bool Saw(string text)
        {
            return Lines.Any(line => line != null && line.Contains(text));
        }

        /// <summary>
        /// Creates MainForm, starts timer1 and runs it as Program.Main does. Once the socket is open
        /// the messages are pushed through the server; the form is closed when done says so.
        /// </summary>
        public MainForm Run(Func<MainForm, bool> done, params string[] messages)
        {
            MainForm form = new MainForm();
            form.timer1.Start();
            var waited = Stopwatch.StartNew();
            var watch = new System.Windows.Forms.Timer { Interval = 100 };
            watch.Tick += (sender, e) =>
            {
                if (messages.Length > 0 && Identify.wClient._webSocket.State.ToString() == "Open")
                {
                    foreach (string message in messages)
                    {
                        new WebClient().UploadString("http://" + Identify.Url + "/push", message);
                    }
                    messages = new string[0];
                }
                if (done(form) || waited.Elapsed > Patience)
                {
                    form.Close();
                }
            };
            watch.Start();
            Application.Run(form);
            watch.Dispose();
            return form;
        }

        public void Dispose()
        {
            Console.SetOut(consoleBefore);
            server.Kill();
            server.WaitForExit();
        }
    }
}
