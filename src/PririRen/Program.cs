/*
 * Entry point: sets up visual styles and the UI language, refuses to start a second copy, and
 * reads the command-line switches into AppData. It then opens the log file and creates the main
 * form inside an ApplicationContext. Start is called before the message loop runs until the app
 * exits.
 */
using System;
using System.Diagnostics;	// for Process
using System.Windows.Forms;

namespace PririRen
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

            T.SetCurrentLanguageBasedOnCurrentLocale();

			AppData appData = AppData.Instance;
			string thisProcessName = Process.GetCurrentProcess().ProcessName;
			Process[] processes = Process.GetProcessesByName(thisProcessName);
            // The name lookup includes this process, so more than one match means another copy is
            // already running.
            if (processes.Length > 1)
            {
                MessageBox.Show(T.S("User Utility is already running. Please double click on the icon in the system tray."));
                return;
            }

			bool useForcedFailure = false;
			int ffType=-1;

			// Switches match exactly and are case-sensitive. After /ff, the next argument that is
			// not a known switch is parsed as the forced-failure number, so /ff 2 sets
			// ForcedFailure to the value 2 if it is not above DisablingParentalControlsFailed; a
			// non-numeric value makes int.Parse throw.
			foreach(string s in args)
			{
                if ("/ff" == s)
                {
                    useForcedFailure = true;
                }
                else if ("/oldauth" == s)
                {
                    appData.UseOldAuth = true;
                }
                else if ("/testautoupdate" == s)
                {
                    appData.TestAutoUpdate = true;
                }
                else if ("/badpwd" == s)
                {
                    appData.SimulateNonDefaultRouterPassword = true;
                }
                else if ("/devserver" == s)
                {
                    appData.UseDev = true;
                }
                else if ("/disableparentalcontrols" == s)
                {
                    appData.DisableParentalControlsMode = true;
                }
                else
				{
                    if (useForcedFailure)
					{
						useForcedFailure = false;
						ffType = int.Parse(s);
						if (ffType <= (int)ForcedFailureType.DisablingParentalControlsFailed)
						{
							appData.ForcedFailure = (ForcedFailureType) ffType;
						}
					}
				}
			}

            Logger logger = new Logger();
            logger.SetFileToLog(AppData.GetLogPath());
            GlobalLogger.Logger = logger;

            logger.Log("------ starting");

            ApplicationContext appContext = new ApplicationContext();
            FormMain formMain = new FormMain();
            appContext.MainForm = formMain;
            appData.ApplicationContext = appContext;
            // Start is called before Application.Run; the work it sends to the UI thread is
            // handled once the loop is running.
            formMain.Start();
            Application.Run(appContext);

            logger.Log("------ finished");
		}
	}
}
