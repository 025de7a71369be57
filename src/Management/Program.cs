/*
 * Starts the management GUI: sets the language from the user's locale, exits with a message if
 * another process of the same name is running, then installs a shared logger and runs the main
 * form until it closes. Any exception that escapes the form's run is logged with its stack trace
 * and shown in a message box.
 */
using System;
using System.Windows.Forms;
using PririRen;
using System.Diagnostics;

namespace Management
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // set current language early
            AppWebServer.SetCurrentLanguageBasedOnCurrentLocale();

            // only one instance allowed
            string strProcessName = Process.GetCurrentProcess().ProcessName;
            Process[] arrProcesses = Process.GetProcessesByName(strProcessName);
            // My own process is always in the arrProcesses, so already running instances are > 1
            if (arrProcesses.Length > 1) {
                MessageBox.Show("Management Utility is already running. Please double click on the icon in the system tray.");
                return;
            }

            // The logger is created outside the try so the catch can still log through it, and
            // made global before the form exists.
            Logger l = new Logger();
            GlobalLogger.Logger = l;
            try {
                l.Log("Starting Management Utility v" + ProgramVersion.APP_VERSION);
                AppData appData = AppData.Instance;
                FormMain f = new FormMain();
                appData.FormMainInstance = f;
                Application.Run(f);
                l.Log("Finished Management Utility v" + ProgramVersion.APP_VERSION);
            }
            catch (Exception ex) {
                string msg = ex.Message + ex.StackTrace;
                l.Log(msg);
                System.Windows.Forms.MessageBox.Show(msg, "Fatal program error!");
            }
        }
    }
}
