/*
 * Starts the client by building MainForm, starting its timer1 before the message loop runs, then
 * running the form until it closes.
 */
using System;
using System.Windows.Forms;

namespace zalrenia
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            MainForm mainForm = new MainForm();
            mainForm.timer1.Start();
            Application.Run(mainForm);
        }
    }
}
