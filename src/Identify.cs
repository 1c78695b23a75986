using System.IO;
using System.Net;
using System.Windows.Forms;

namespace zalrenia
{
    /// <summary>
    /// State shared by the whole client: the platform's host, its session cookies, the socket and the
    /// print flags.
    /// </summary>
    public static class Identify
    {
        public static string Url = Properties.Settings.Default.Url;
        public static CookieContainer mainCookie = new CookieContainer();
        public static WSocketClient wClient;
        public static string staffId;
        public static string operateId;
        public static bool is_printing;
        public static bool isPrintFinished;
        public static bool isPrinterChange = true;
        public static string logFileName = Path.Combine(Application.StartupPath, "log", "log.txt");
    }
}
