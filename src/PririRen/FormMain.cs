/*
 * Runs the main window of a tray-resident app: it swaps one screen at a time into the form and,
 * when resident, hides behind a tray icon whose menu follows the login state kept in
 * AppData.Instance. Router detection, logout, disabling and the update check run on thread-pool
 * threads through delegate BeginInvoke. They report back through the ThreadSafe methods, which
 * re-queue themselves onto the UI thread. Router work goes through RouterControl between
 * ConfigurationStarted and ConfigurationFinished. Closing the window normally only hides it to the
 * tray; a real exit needs forceExit, disable mode or a startup error.
 */
using System;
using System.ComponentModel;
using LitJson;

namespace PririRen
{
	using System.Drawing;
	using System.IO;
	using System.Net;
	using System.Reflection;
	using System.Windows.Forms;

    /// <summary>
    /// Holds one instance of each screen, created once in the constructor and reused by every
    /// SwitchTo method, so a screen keeps its state between visits.
    /// </summary>
    public class FormMain : Form
    {
        private UserControlMain userControlMain;
        private UserControlStartup userControlStartup;
        private UserControlStartupLongError userControlStartupLongError;
        private UserControlRouterPassword userControlRouterPassword;
        private UserControlStatus userControlStatus;
        private UserControlInfoNotice userControlInfoNotice;
        private NotifyIcon notifyIcon;
        private ContextMenu menuLoggedIn;
        private ContextMenu menuLoggedOut;
        /// <summary>
        /// Set by ExitApp and by the end-session message; FormMain_FormClosing reads it to let the
        /// window really close instead of hiding it.
        /// </summary>
        private bool forceExit = false;
        private IContainer components;

        /// <summary>
        /// Windows message sent when the user logs off or the system shuts down.
        /// </summary>
        private const int WM_QUERYENDSESSION = 0x11;
        private Button button1;

		public FormMain()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            Text = T.S("ZENTAVEL Live Parental Controls User Utility");
            FormClosing += FormMain_FormClosing;
            Icon = new Icon(GetType().Assembly.GetManifestResourceStream("CyvaDex.Resources.Icon1.ico"));

            userControlMain = new UserControlMain();
            userControlStartup = new UserControlStartup();
            userControlStartupLongError = new UserControlStartupLongError();
            userControlRouterPassword = new UserControlRouterPassword();
            userControlStatus = new UserControlStatus();
            userControlInfoNotice = new UserControlInfoNotice();

            // Components has to be intialized before menus
            // Without explicit ctx, MenuItem constructors try to use default context
            // to determine if they're in system tray or in a window
            // Default context is GenericTopLevelContext, which is neither of those things
            // and it apparently causes .NET to invoke our MenuItem event handlers twice
            components = new Container();

            // Menus
            menuLoggedIn = new ContextMenu();
            menuLoggedIn.MenuItems.Add(new MenuItem(T.S("About"), About_Click));
            menuLoggedIn.MenuItems.Add(new MenuItem(T.S("Status"), Status_Click));
            menuLoggedIn.MenuItems.Add(new MenuItem(T.S("Log out"), LogOut_Click));
            menuLoggedIn.MenuItems.Add(new MenuItem(T.S("Exit"), Exit_Click));

            menuLoggedOut = new ContextMenu();
            menuLoggedOut.MenuItems.Add(new MenuItem("About", About_Click));
            menuLoggedOut.MenuItems.Add(new MenuItem(T.S("Status"), Status_Click));
            menuLoggedOut.MenuItems.Add(new MenuItem(T.S("Login"), LogIn_Click));
            menuLoggedOut.MenuItems.Add(new MenuItem(T.S("Exit"), Exit_Click));

            notifyIcon = new NotifyIcon(components);
            notifyIcon.Icon = Icon;
            notifyIcon.DoubleClick += NotifyIcon_DoubleClick;

            // Order matters here: the logged-out state sets the tray menu and tooltip, the window
            // is shown as a normal taskbar window, and the startup screen's spinner runs until
            // Start begins detection.
            SwitchToLoggedOutState();
            SetResidentMode(false);
            SwitchToStartup();
            userControlStartup.ProgressStart();
            Text += " " + ProgramVersion.APP_VERSION;
		}

        /// <summary>
        /// Switches between tray-only mode (icon visible, no taskbar entry, window hidden) and a
        /// normal window that is restored from minimized, shown if hidden, and brought to the
        /// front.
        /// </summary>
        public void SetResidentMode(bool resident)
        {
            if (resident)
            {
                // Under Mono, changing ShowInTaskbar recreates the window and shows it again, so the
                // window is hidden after that.
                notifyIcon.Visible = true;
                ShowInTaskbar = false;
                Hide();
                return;
            }
            notifyIcon.Visible = false;
            ShowInTaskbar = true;
            if (WindowState == FormWindowState.Minimized)
            {
                WindowState = FormWindowState.Normal;
            }
            if (!Visible)
            {
                Show();
            }
            Activate();
            Focus();
        }

        /// <summary>
        /// Builds the status sentence from AppData's state and user name and sends it to both the
        /// tray tooltip and the status screen.
        /// </summary>
        public void SetLoggedInText()
        {
            string s;
            if (AppData.Instance.State == State.LoggedIn)
            {
                string fmt = T.S("You're logged in as {0}.");
                s = string.Format(fmt, AppData.Instance.UserName);
            }
            else
            {
                s = T.S("You are not logged in.");
            }
            // NotifyIcon.Text throws ArgumentException above 63 characters, so the tooltip keeps
            // only the first 63 of a longer text.
            notifyIcon.Text = s.Length > 63 ? s.Substring(0, 63) : s;
            userControlStatus.SetStatus(s);
        }

        /// <summary>
        /// Records the login in AppData, gives the tray the menu with Log out, refreshes the texts
        /// and hides to the tray; the status screen is loaded so it is ready when the window comes
        /// back.
        /// </summary>
        public void SwitchToLoggedInState()
        {
            AppData.Instance.State = State.LoggedIn;
            notifyIcon.ContextMenu = menuLoggedIn;
            SetLoggedInText();
            SetResidentMode(true);
            SwitchToStatus();
        }

        /// <summary>
        /// Unlike SwitchToLoggedInState, this leaves the window mode and current screen alone, so
        /// each caller picks the screen itself.
        /// </summary>
        private void SwitchToLoggedOutState()
        {
            AppData.Instance.State = State.LoggedOut;
            notifyIcon.ContextMenu = menuLoggedOut;
            SetLoggedInText();
        }

        /// <summary>
        /// Replaces the form's single child with the given screen and resizes the window around it.
        /// </summary>
        protected void SwitchToUserControl(UserControl userControl)
        {
            Controls.Clear();

            Size controlMinSize = userControl.MinimumSize;
            // Outer size minus client size is the frame (title bar and borders); adding it makes
            // the window's minimum match the screen's minimum. Say a 354x108 screen minimum and a
            // 16x39 frame give a 370x147 window minimum.
            Size sizeOfFrameBorders = (Size - ClientSize);
            MinimumSize = (controlMinSize + sizeOfFrameBorders);
            SuspendLayout();
            ClientSize = userControl.Size;
            Controls.Add(userControl);
            // Anchoring on all four sides makes the screen stretch with the window when the user
            // resizes it.
            userControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            ResumeLayout();
            PerformLayout(); 
        }

        public void SwitchToStartup()
        {
            SwitchToUserControl(userControlStartup);
        }

        public void SwitchToStartupLongError()
        {
            SwitchToUserControl(userControlStartupLongError);
        }

        protected void SwitchToStatus()
        {
            SwitchToUserControl(userControlStatus);
            // The buttons are refreshed on every visit, not only the first, because the same
            // screen instance is reused.
            userControlStatus.UpdateButtonStatus();
        }

        protected void SwitchToRouterPassword()
        {
            SwitchToUserControl(userControlRouterPassword);
            userControlRouterPassword.Restart();
        }

        protected void SwitchToInfoNotice()
        {
            SwitchToUserControl(userControlInfoNotice);
        }

        public void SwitchToMain()
        {
            SwitchToUserControl(userControlMain);
        }

        /// <summary>
        /// Safe to call from a worker thread: off the UI thread it queues itself with BeginInvoke
        /// and returns at once, and the queued call does the switch on the UI thread.
        /// </summary>
        private void SwitchToRouterPasswordThreadSafe()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new SwitchToRouterPasswordFormDelegate(SwitchToRouterPasswordThreadSafe));
                return;
            }
            SwitchToRouterPassword();
        }

        protected void About_Click(Object sender, EventArgs e)
        {
            Util.LaunchBrowser(AppData.WEBSITE_LEARN_MORE_URL);
        }

        protected void ManageSettings_Click(Object sender, EventArgs e)
        {
            string url = AppData.Instance.AccountLoginUrl;
            Util.LaunchBrowser(url);
        }

        protected void Status_Click(Object sender, EventArgs e)
        {
            SwitchToStatus();
            SetResidentMode(false);
        }

        /// <summary>
        /// While logged out, this reruns the full detection in the background behind the startup
        /// screen; while logged in it only shows status. Either way the window comes out of the
        /// tray.
        /// </summary>
        protected void NotifyIcon_DoubleClick(Object sender, EventArgs e)
        {
            if (AppData.Instance.State == State.LoggedOut)
            {
                SetStatusThreadSafe(T.S("Status: detecting the router"), WebsiteErrors.NoError, false);
                SwitchToStartup();
                // Fire-and-forget: the async result is never awaited, and SetupDetectionBackground
                // reports back only through the thread-safe setters.
                new SetupDetectionDelegate(SetupDetectionBackground).BeginInvoke(null, null);
            }
            else
            {
                SwitchToStatus();
            }
            SetResidentMode(false);
        }

        private void LogOut_Click(Object sender, EventArgs e)
        {
            LogOut();
        }

        /// <summary>
        /// Login in the tray menu behaves exactly like double-clicking the icon.
        /// </summary>
        public void LogIn_Click(Object sender, EventArgs e)
        {
            NotifyIcon_DoubleClick(sender, e);
        }

        /// <summary>
        /// Last step of logout, reached from LogOutBackground's worker thread; on the UI thread it
        /// stops the spinner, switches to the logged-out menu and text, and shows status.
        /// </summary>
        public void LogOutFinishedThreadSafe()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new LogoutFinishedDelegate(LogOutFinishedThreadSafe));
                return;
            }
            userControlInfoNotice.ProgressStop();
            SwitchToLoggedOutState();
            SwitchToStatus();
        }

        /// <summary>
        /// Runs on a worker thread: it authenticates to the router, then deletes this machine's MAC
        /// address there. A nonzero status from either call shows the long error screen and returns
        /// before LogOutFinishedThreadSafe, so AppData still reports LoggedIn.
        /// </summary>
        public void LogOutBackground()
		{
            RouterControl parentalControls = new RouterControl();
            parentalControls.Debug = true;

            int status = AppData.Instance.TryAuthenticate(parentalControls);
            if (0 != status)
            {
                userControlStartupLongError.ShowLongErrorThreadSafe();
                return;
            }

            // The router calls are bracketed by ConfigurationStarted and ConfigurationFinished.
            parentalControls.ConfigurationStarted();

            string macAddress = AppData.Instance.MacAddress;
            status = parentalControls.DeleteMACAddress(macAddress);
            if (0 != status)
            {
                // The configuration session is closed on the error path too before returning.
                parentalControls.ConfigurationFinished();
                userControlStartupLongError.ShowLongErrorThreadSafe();
                return;
            }

			parentalControls.ConfigurationFinished();
			LogOutFinishedThreadSafe();
		}

		/// <summary>
		/// Shows the info notice with a spinner and brings the window out of the tray before
		/// starting LogOutBackground, so progress is visible while the router calls run off the UI
		/// thread.
		/// </summary>
		public void LogOut()
		{
			userControlInfoNotice.SetStatus(T.S("Status: logging out..."));
			userControlInfoNotice.ProgressStart();
            SwitchToInfoNotice();
			SetResidentMode(false);
            new LogOutDelegate(LogOutBackground).BeginInvoke(null, null);
        }

        public void InfoNotice_Ok_Click(object sender, EventArgs e)
        {
            // OK on the info notice only sends the window back to the tray.
            SetResidentMode(true);
        }

        protected void Exit_Click(Object sender, EventArgs e)
        {
            ExitApp();
        }

        public void ExitApp()
        {
            // forceExit must be set before Application.Exit, whose FormClosing event would
            // otherwise be cancelled and the window merely hidden.
            forceExit = true;
            Application.Exit();
        }

        protected override void WndProc(ref Message m)
        {
            // Marking a real exit here keeps the close that follows an end-session query from
            // being cancelled, so logoff or shutdown is not held up by the tray-hide logic.
            if (m.Msg == WM_QUERYENDSESSION) forceExit = true;
            base.WndProc(ref m);
        }

        /// <summary>
        /// A close is allowed on a forced exit, in disable mode, or when the startup screen holds
        /// an error; in every other case it is cancelled and the window goes to the tray.
        /// </summary>
        private void FormMain_FormClosing(object sender, CancelEventArgs e)
        {
            bool exit = forceExit;
            if (AppData.Instance.DisableParentalControlsMode) exit = true;
            if (WebsiteErrors.NoError != userControlStartup.CurrentError) exit = true;

            if (exit) return;

            // A known user name with the state not yet LoggedIn becomes a login at this point,
            // which also hides the window; otherwise the window just hides.
            if ((AppData.Instance.UserName != null) && (AppData.Instance.State != State.LoggedIn))
            {
                SwitchToLoggedInState();
            }
            else
            {
                SetResidentMode(true);
            }
            e.Cancel = true;
        }

        /// <summary>
        /// Writes the given device ID for this machine's MAC address to the router. The user name
        /// is stored and the logged-in state is entered only when that write returns 0.
        /// </summary>
        public void LoginUser(string userName, string pwd, string deviceId)
		{
            RouterControl parentalControls = new RouterControl();
            AppData.Instance.TryAuthenticate(parentalControls);

            parentalControls.ConfigurationStarted();

            string macAddress = AppData.Instance.MacAddress;
            int status = parentalControls.SetDNSMasqDeviceID(macAddress, deviceId);

            // The session is closed before the status is checked, so both outcomes close it.
            parentalControls.ConfigurationFinished();
            if (0 != status)
            {
                string msg = T.S("Failed to associate with router. Please reconnect your router and/or restart the User Utility");
                MessageBox.Show(msg);
                return;
            }
            AppData.Instance.UserName = userName;
            MessageBox.Show(string.Format(T.S("You've logged in succesfully as {0}"), userName));
            SwitchToLoggedInState();
        }

        private void ShowLongErrorThreadSafe()
        {
            userControlStartupLongError.ShowLongErrorThreadSafe();
        }

        private void SetStatusThreadSafe(string s, WebsiteErrors error, bool stopProgress)
        {
            userControlStartup.SetStatusThreadSafe(s, error, stopProgress);
        }

		/// <summary>
		/// Runs on a worker thread at startup. It compares calendar dates, not elapsed time: a last
		/// check at 23:59 followed by a run at 00:01 the next day counts as a new day, while two
		/// runs on the same date skip the request.
		/// </summary>
		public void AutoUpgradeCheckBackground()
		{
			DateTime now = DateTime.Now;
			DateTime last = AppData.Instance.LastAutoUpdateCheck;

			// only check once a day
			bool checkForUpgrades = false;
            if ((last.Year != now.Year) || (last.DayOfYear != now.DayOfYear))
			{
				checkForUpgrades = true;
			}

			if (!checkForUpgrades) return;

			// either way remember last date of upgrade check so that's it's
			// only checked once a day
			AppData.Instance.LastAutoUpdateCheck = now;
            string param;
            if (AppData.Instance.TestAutoUpdate)
            {
                // Test mode sends a fixed version string in place of the real one, so the server
                // answers as it would to that version.
                param = string.Format("?version={0}&id={1}", "0.9", AppData.Instance.UniqueId);
            }
            else
            {
                param = string.Format("?version={0}&id={1}", ProgramVersion.APP_VERSION, AppData.Instance.UniqueId);
            }
            string url = AppData.AUTO_UPDATE_BASE_URL + param;
            UpgradeJsonResponse j;
			// Any failure in the request, the response or the JSON parsing ends the check
			// silently; the date is already saved, so nothing is retried that day.
			try
			{
                WebRequest req = WebRequest.Create(url);
				using (HttpWebResponse resp = (HttpWebResponse) req.GetResponse())
				using (Stream respStream = resp.GetResponseStream())
				using (StreamReader sr = new StreamReader(respStream))
				{
					string respFromServer = sr.ReadToEnd();
					j = JsonMapper.ToObject<UpgradeJsonResponse>(respFromServer);
				}
			}
			catch
			{
				// ignore the error
				return;
			}
            // No prompt appears unless the server sets upgrade; force, version and download are
            // then passed to the UI thread.
            if (!j.upgrade) return;
            ShowUpgradeAvailableThreadSafe(j.force, j.version, j.download);
		}

        /// <summary>
        /// Shape of the update server's JSON reply; JsonMapper fills fields by name, so each field
        /// name must match its JSON key exactly.
        /// </summary>
        struct UpgradeJsonResponse
        {
            /* JsonMapper expects public fields */
            // ReSharper disable InconsistentNaming
            public bool upgrade;
            public bool force;
            public string version;
            public string download;
            // ReSharper restore InconsistentNaming
        }

		private delegate void ShowUpgradeAvailableDelegate(bool force, string version, string downloadUrl);
		/// <summary>
		/// A forced upgrade informs the user, opens the download page and exits with no choice;
		/// otherwise a Yes/No prompt decides whether the page opens, and the app keeps running
		/// either way.
		/// </summary>
		private void ShowUpgradeAvailableThreadSafe(bool force, string version, string downloadUrl)
		{
	        if (InvokeRequired)
	        {
	            BeginInvoke(new ShowUpgradeAvailableDelegate(ShowUpgradeAvailableThreadSafe), force, version, downloadUrl);
	            return;
	        }

			if (force)
			{
				string msg = string.Format(T.S("You need to update to version {0}."), version);
				MessageBox.Show(msg);
				Util.LaunchBrowser(downloadUrl);
				ExitApp();
				return;
			}

			string question = string.Format(T.S("New version {0} is available. Do you want to update?"), version);
			string cap = T.S("Update available");
			DialogResult result = MessageBox.Show(question, cap, MessageBoxButtons.YesNo);
			if (DialogResult.Yes == result)
			{
				Util.LaunchBrowser(downloadUrl);
			}
		}

        /// <summary>
        /// Runs the router checks in order, returning the RouterErrors value of the first that
        /// fails: MAC and network detection, authentication, parental controls enabled, and the
        /// router's default device ID. On success parentDeviceId holds that default ID, and AppData
        /// has the MAC and this machine's child device ID. Each forced-failure test sits just after
        /// the real check it imitates.
        /// </summary>
        private RouterErrors RouterDetect(out string parentDeviceId)
        {
            parentDeviceId = null;

            // note: this is a bit ugly: we proceed assuming no error
            // if forced failure happens, we return failure
            if (ForcedFailureType.NoNetwork == AppData.Instance.ForcedFailure)
            {
                return RouterErrors.NoNetwork;
            }
            RouterControl parentalControls = new RouterControl();
            string parentMacAddress;
            RouterErrors res = parentalControls.DetectMacAddress(out parentMacAddress);
            if (res!=RouterErrors.NoError)
            {
                return res;
            }

            // The MAC is stored before the later checks, so it stays set even if they fail.
            AppData.Instance.MacAddress = parentMacAddress;
            if (ForcedFailureType.NoRouter == AppData.Instance.ForcedFailure)
            {
                return RouterErrors.NoRouter;
            }

            int status = AppData.Instance.TryAuthenticate(parentalControls);
            // HTTP 401 from authentication means a wrong router password; any other nonzero status
            // becomes Unknown further down.
            if ((int)HttpStatusCode.Unauthorized == status)
            {
                return RouterErrors.InvalidRouterPassword;
            }

            if (ForcedFailureType.InvalidPassword == AppData.Instance.ForcedFailure)
            {
                return RouterErrors.InvalidRouterPassword;
            }

            if (0 != status)
            {
                return RouterErrors.Unknown;
            }
            // From here on, every return closes the configuration session first.
            parentalControls.ConfigurationStarted();
            status = parentalControls.GetParentalControlEnableStatus();
            // Only a status of exactly 1 counts as enabled.
            if (1 != status)
            {
                parentalControls.ConfigurationFinished();
                return RouterErrors.ParentalControlNotEnabled;
            }

            if (ForcedFailureType.ParentalControlNotEnabled == AppData.Instance.ForcedFailure)
            {
                parentalControls.ConfigurationFinished();
                return RouterErrors.ParentalControlNotEnabled;
            }

            parentDeviceId = parentalControls.GetDNSMasqDeviceID("default");
            if (null == parentDeviceId)
            {
                parentalControls.ConfigurationFinished();
                return RouterErrors.NoDefaultDeviceId;
            }

            if (ForcedFailureType.NoDefaultDeviceId == AppData.Instance.ForcedFailure)
            {
                parentalControls.ConfigurationFinished();
                return RouterErrors.NoDefaultDeviceId;
            }

            // if cannot get it, we just treat it as empty
            AppData.Instance.MyChildDeviceId = parentalControls.GetDNSMasqDeviceID(AppData.Instance.MacAddress);
            parentalControls.ConfigurationFinished();

            return RouterErrors.NoError;
        }

        /// <summary>
        /// Stores the account list in AppData; a logged-in user goes straight to status with the
        /// window shown, otherwise the account chooser screen is displayed.
        /// </summary>
        private void SwitchToUserAccounts(String[] accountNames)
        {
            AppData appData = AppData.Instance;
            appData.AccountNames = accountNames;
            if (appData.State == State.LoggedIn)
            {
                SwitchToLoggedInState();
                SetResidentMode(false);
            }
            else
            {
                userControlMain.ShowAccounts();
                SwitchToMain();
            }
        }

        private delegate void SetUserAccountsDelegate(string[] userAccounts);
        private void SetUserAccountsThreadSafe(string[] userAccounts)
        {
            if (InvokeRequired)
            {
                // The array is wrapped in an object[] so BeginInvoke passes it as one argument
                // instead of spreading its elements as separate arguments.
                BeginInvoke(new SetUserAccountsDelegate(SetUserAccountsThreadSafe), new object[] { userAccounts });
                return;
            }
            SwitchToUserAccounts(userAccounts);
        }

        /// <summary>
        /// Turns a RouterErrors value into UI. Most cases put a message on the startup screen and
        /// stop its spinner; a wrong password opens the password screen and Unknown opens the long
        /// error screen. NoError matches no branch and does nothing, so callers can pass any result
        /// straight in.
        /// </summary>
        private void SetRouterError(RouterErrors error)
        {
            // Note: those are not errors per se, but we overload
            // router errors a bit
            if (error == RouterErrors.NoRouter)
            {
                SetStatusThreadSafe(T.S("Error: could not detect the router"), WebsiteErrors.NoRouter, true);

            }
            else if (error == RouterErrors.NoNetwork)
            {
                SetStatusThreadSafe(T.S("Error: Internet connection not found"), WebsiteErrors.NoNetwork, true);
            }
            else if (error == RouterErrors.ParentalControlNotEnabled)
            {
                SetStatusThreadSafe(T.S("Error: Parental Controls not enabled on this router"), WebsiteErrors.ParentalControlNotEnabled, true);
            }
            else if (error == RouterErrors.NoDefaultDeviceId)
            {
				SetStatusThreadSafe(T.S("Error: We have detected a router change. Please restart the User Utility"), WebsiteErrors.NoDefaultDeviceId, true);
            }
            else if (error == RouterErrors.InvalidRouterPassword)
            {
                SwitchToRouterPasswordThreadSafe();
            }
            else if (error == RouterErrors.Unknown)
            {
                ShowLongErrorThreadSafe();
            }
        }

        private void FailedToDisableParentalControlsMsg()
        {
            SetStatusThreadSafe(T.S("Error: failed to disable parental controls"),
                WebsiteErrors.FailedToDisableParentalControls,
                true);
        }

        private void ParentalControlsDisabledMsg()
        {
            SetStatusThreadSafe(T.S("Parental controls have been disabled"), WebsiteErrors.NoError, true);
        }

        /// <summary>
        /// Worker for disable mode. Here ParentalControlNotEnabled from detection counts as
        /// success, since nothing is left to disable; other detection errors are shown, and the
        /// router's enable flag is turned off only after a clean detection.
        /// </summary>
        private void DisableParentalControlsBackground()
        {
            // note: this eventually should go to an exernal "disabler" tool
            // but for now it's a mode in the main apps
            if (ForcedFailureType.DisablingParentalControlsFailed ==
                AppData.Instance.ForcedFailure)
            {
                FailedToDisableParentalControlsMsg();
                return;
            }
            string parentDeviceId;
            RouterErrors routerError = RouterDetect(out parentDeviceId);
			if (routerError == RouterErrors.ParentalControlNotEnabled)
			{
				ParentalControlsDisabledMsg();
				return;
			}

			SetRouterError(routerError);
			if (RouterErrors.NoError != routerError)
			{
				return;
			}

			RouterControl parentalControls = new RouterControl();
			parentalControls.ConfigurationStarted();
			int status = parentalControls.SetParentalControlEnable(false);
			if (0 != status)
			{
				parentalControls.ConfigurationFinished();
				FailedToDisableParentalControlsMsg();
				return;
			}
			parentalControls.ConfigurationFinished();
			ParentalControlsDisabledMsg();
		}

        /// <summary>
        /// Startup worker: it detects the router, then asks the website API who uses this machine
        /// and which accounts belong to the parent device, and ends on the account screen through
        /// SetUserAccountsThreadSafe. Every early return has already put an error on screen.
        /// </summary>
        private void SetupDetectionBackground()
        {
            string parentDeviceId;
            RouterErrors routerError = RouterDetect(out parentDeviceId);
            SetRouterError(routerError);
            if (RouterErrors.NoError != routerError)
            {
                return;
            }

            SetStatusThreadSafe(T.S("Status: downloading accounts information"), WebsiteErrors.NoError, false);

            WebApiResponseString deviceChildGetResponse;

            // The current user is looked up only when the router gave a child device ID for this
            // MAC; a failure reply leaves UserName unchanged.
            if (AppData.Instance.MyChildDeviceId != null)
            {
                try
                {
                    deviceChildGetResponse = WebsiteApi.GetUserForChildDeviceId(AppData.Instance.MyChildDeviceId);
                }
                catch
                {
                    // An exception from the web call is shown to the user as a missing Internet
                    // connection.
                    SetRouterError(RouterErrors.NoNetwork);
                    return;
                }
                if (deviceChildGetResponse.status != "failure")
                {
                    AppData.Instance.UserName = deviceChildGetResponse.response;
                }
            }

            WebApiResponseStringArray response;
            try
            {
                response = WebsiteApi.GetUsersForDeviceId(parentDeviceId);
            }
            catch
            {
                SetRouterError(RouterErrors.NoNetwork);
                return;
            }

            bool noUserAccounts = false;
            if (ForcedFailureType.NoUserAccounts == AppData.Instance.ForcedFailure)
            {
                noUserAccounts = true;
            }
            // Server error code 4012 is handled as no accounts configured, the same as the forced
            // failure.
            if (response.status == "failure" && response.error == 4012)
            {
                noUserAccounts = true;
            }

            if (noUserAccounts)
            {
	            SetStatusThreadSafe(T.S("Error: no user accounts configured for this device"), WebsiteErrors.NoUserAccountsConfigured, true);
                return;
            }

            // Any other failure shows the server's raw message and code, untranslated.
            if (response.status == "failure")
            {
                string msg = string.Format("device_children_get failed: {0} ({1})", response.error_message, response.error);
                SetStatusThreadSafe(msg, WebsiteErrors.Unknown, true);
                return;
            }

            string[] accountNames = response.response;
            if (null == accountNames)
            {
				SetStatusThreadSafe(T.S("Error: couldn't download information about user accounts"), WebsiteErrors.FailedDownloadUserAccounts, true);
				return;
			}

            // ParentDeviceId is saved only once the account list is in hand.
            AppData.Instance.ParentDeviceId = parentDeviceId;
            SetUserAccountsThreadSafe(accountNames);
        }

        /// <summary>
        /// Used with BeginInvoke, either to run the worker methods on thread-pool threads or to
        /// queue UI updates back onto the UI thread.
        /// </summary>
        private delegate void AutoUpgradeCheckDelegate();
        private delegate void DisableParentalControlsDelegate();
        private delegate void SetupDetectionDelegate();
        private delegate void LogOutDelegate();
        private delegate void LogoutFinishedDelegate();
        private delegate void SwitchToRouterPasswordFormDelegate();

		/// <summary>
		/// Called once by Program after construction and before the message loop starts. Disable
		/// mode renames the window and runs only the disabler; normal mode starts the update check
		/// and router detection as two parallel background calls.
		/// </summary>
		public void Start()
        {
            if (AppData.Instance.DisableParentalControlsMode)
            {
                Text = T.S("Live Parental Controls Disabler");
                SetStatusThreadSafe(T.S("Status: disabling parental controls on the router"), WebsiteErrors.NoError, false);
                new DisableParentalControlsDelegate(DisableParentalControlsBackground).BeginInvoke(null, null);
                return;
            }

            SetStatusThreadSafe(T.S("Status: detecting the router"), WebsiteErrors.NoError, false);

			// kick off checking for auto updates at app startup (silent, in background)
			new AutoUpgradeCheckDelegate(AutoUpgradeCheckBackground).BeginInvoke(null, null);

            new SetupDetectionDelegate(SetupDetectionBackground).BeginInvoke(null, null);
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
        {
	        // components also owns the tray icon, so disposing it removes the icon from the tray.
	        if( disposing )
	        {
		        if(components != null)
		        {
			        components.Dispose();
		        }
	        }
	        base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
            button1 = new Button();
            SuspendLayout();
            // 
            // button1
            // 
            button1.Location = new System.Drawing.Point(138, 110);
            button1.Name = "button1";
            button1.Size = new System.Drawing.Size(75, 23);
            button1.TabIndex = 0;
            button1.Text = "button1";
            button1.UseVisualStyleBackColor = true;
            // 
            // FormMain
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(245, 171);
            Controls.Add(button1);
            Name = "FormMain";
            Text = "ZENTAVEL Live Parental Controls User Utility";
            ResumeLayout(false);

        }
        #endregion
    }
}
