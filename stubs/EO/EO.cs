// Stand-in for the EO.WebBrowser renderer, which no package registry here serves. It renders nothing:
// the web view holds the page it is given and "prints" it as one line on standard output. Only the
// members that zalrenia calls.
using System;
using System.Drawing.Printing;
using System.Threading;
using System.Windows.Forms;

namespace EO.WebBrowser
{
    public static class Runtime
    {
        public static void AddLicense(string key)
        {
        }
    }

    public class WebView
    {
        private string html;

        public object ObjectForScripting { get; set; }

        public event EventHandler AfterPrint;

        public static PrinterSettings GetDefaultPrinterSettings()
        {
            return new PrinterSettings();
        }

        public void LoadHtmlAndWait(string html)
        {
            this.html = html;
        }

        /// <summary>
        /// Writes the printer's name, the copies, the paper size and the page, then raises AfterPrint
        /// on the calling (UI) thread once Print has returned.
        /// </summary>
        public void Print(PrinterSettings settings)
        {
            PaperSize paper = settings.DefaultPageSettings.PaperSize;
            Console.WriteLine("EO print: printer={0} copies={1} paper={2}x{3} page={4}",
                settings.PrinterName, settings.Copies, paper.Width, paper.Height, html);
            SynchronizationContext.Current.Post(state => AfterPrint?.Invoke(this, EventArgs.Empty), null);
        }
    }
}

namespace EO.WinForm
{
    public class WebControl : Control
    {
        public EO.WebBrowser.WebView WebView { get; set; }
    }
}
