// Stand-in for WMI, which Mono leaves unimplemented (its ManagementObjectSearcher.Get throws). It answers
// the one query zalrenia makes, Win32_Printer, from the CUPS printers that `lpstat -p` shows.
using System.Collections.Generic;
using System.Diagnostics;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        public ManagementObjectSearcher(string queryString)
        {
        }

        /// <summary>
        /// One object per printer, with Name and PrinterStatus: 3 idle, 4 printing, 7 disabled.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            var startInfo = new ProcessStartInfo("lpstat", "-p") { UseShellExecute = false, RedirectStandardOutput = true };
            startInfo.EnvironmentVariables["LC_ALL"] = "C";
            var printers = new ManagementObjectCollection();
            using (Process lpstat = Process.Start(startInfo))
            {
                string line;
                while ((line = lpstat.StandardOutput.ReadLine()) != null)
                {
                    string[] words = line.Split(' ');
                    if (words[0] != "printer")
                    {
                        continue;
                    }
                    int status = words[2] == "disabled" ? 7 : words[2] == "now" ? 4 : 3;
                    printers.Add(new ManagementObject { ["Name"] = words[1], ["PrinterStatus"] = status });
                }
            }
            return printers;
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : List<ManagementObject>, IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class ManagementObject : Dictionary<string, object>
    {
    }
}
