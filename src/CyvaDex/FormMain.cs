/*
 * Main window of a tray-resident utility that finds the home router, checks that its parental
 * controls are on, downloads the user accounts for this device, and lets the user log this
 * computer in to an account or out of it. Slow work runs on thread-pool threads started with
 * asynchronous delegate BeginInvoke: router detection, disabling parental controls, logout and the
 * daily upgrade check. That work reaches the UI only through the *ThreadSafe methods, which either
 * re-post themselves with Control.BeginInvoke or forward to a user control's own thread-safe
 * method. The window shows one user control at a time through SwitchToUserControl. Login state
 * lives in the shared AppData.Instance, whose State, UserName, MacAddress and device ids are
 * written here and read by the router and web calls. Closing the window normally hides it to the
 * notification area; it really closes only after ExitApp, a session end, in disable mode, or after
 * a startup error.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Drawing;
using PririRen;

using LitJson;

namespace CyvaDex
{
    public partial class FormMain : Form
    {
        /// <summary>
        /// Windows sends this message when the user logs off or shuts down; seeing it lets
        /// FormClosing allow the close instead of hiding to the tray.
        /// </summary>
        private const int WM_QUERYENDSESSION = 0x0011;

        /// <summary>
        /// One instance of each screen is created once and reused, so a screen keeps its contents
        /// between switches.
        /// </summary>
        UserControlMain userControlMain;
        UserControlStartup userControlStartup;
        UserControlStartupLongError userControlStartupLongError;
        UserControlRouterPassword userControlRouterPassword;
        UserControlStatus userControlStatus;
        UserControlInfoNotice userControlInfoNotice;
        /// <summary>
        /// Registered in components, so disposing the form also disposes the tray icon and removes
        /// it from the notification area.
        /// </summary>
        NotifyIcon notifyIcon;
        /// <summary>
        /// The icon's menu is swapped between these two in SwitchToLoggedInState and
        /// SwitchToLoggedOutState; they differ only in offering Log out or Login.
        /// </summary>
        ContextMenu menuLoggedIn;
        ContextMenu menuLoggedOut;
        /// <summary>
        /// Set by ExitApp and by WM_QUERYENDSESSION; when true, FormClosing lets the window close
        /// instead of cancelling and hiding it.
        /// </summary>
        private bool forceExit;
        private IContainer components;
        private Button button1;

        public FormMain()
        {
            bool debug = false;
            InitializeComponent();

            // The handler takes CancelEventArgs, which FormClosingEventArgs derives from, so
            // setting Cancel there stops the close.
            FormClosing += new FormClosingEventHandler(FormMain_FormClosing);
            this.Icon = new Icon(this.GetType(), "Icon1.ico");

            userControlMain = new UserControlMain();
            userControlStartup = new UserControlStartup();
            userControlStartupLongError = new UserControlStartupLongError();
            userControlRouterPassword = new UserControlRouterPassword();
            userControlStatus = new UserControlStatus();
            userControlInfoNotice = new UserControlInfoNotice();

            components = new Container();

            menuLoggedIn = new ContextMenu();
            menuLoggedIn.MenuItems.Add(new MenuItem("About", About_Click));
            if (debug)
            {
                menuLoggedIn.MenuItems.Add(new MenuItem("Manage Settings", ManageSettings_Click));
            }
            menuLoggedIn.MenuItems.Add(new MenuItem("Status", Status_Click));
            menuLoggedIn.MenuItems.Add(new MenuItem("Log out", LogOut_Click));
            menuLoggedIn.MenuItems.Add(new MenuItem("Exit", Exit_Click));
            
            menuLoggedOut = new ContextMenu();
            menuLoggedOut.MenuItems.Add(new MenuItem("About", About_Click));
            if (debug)
            {
                menuLoggedOut.MenuItems.Add(new MenuItem("Manage Settings", ManageSettings_Click));
            }
            menuLoggedOut.MenuItems.Add(new MenuItem("Status", Status_Click));
            menuLoggedOut.MenuItems.Add(new MenuItem("Login", LogIn_Click));
            menuLoggedOut.MenuItems.Add(new MenuItem("Exit", Exit_Click));

            notifyIcon = new NotifyIcon(components);
            notifyIcon.Icon = this.Icon;
            notifyIcon.DoubleClick += new EventHandler(NotifyIcon_DoubleClick);

            // The logged-out menu and tooltip are set before SetResidentMode runs, so the icon
            // never appears without a menu.
            SwitchToLoggedOutState();
            SetResidentMode(false);

            // The startup screen with a running progress bar shows until Start's background
            // detection reports a result.
            SwitchToStartup();
            userControlStartup.ProgressStart();

            Text += " " + ProgramVersion.APP_VERSION;
        }

        /// <summary>
        /// True hides the window and leaves only the tray icon. False removes the icon, restores
        /// the window from minimized, shows it if hidden and brings it to the front.
        /// </summary>
        public void SetResidentMode(bool resident)
        {
            if (resident)
            {
                this.Hide();
                notifyIcon.Visible = true;
                ShowInTaskbar = false;
            }
            else
            {
                notifyIcon.Visible = false;
                ShowInTaskbar = true;
                // A minimized window stays minimized after Show, so it is restored to Normal
                // first.
                if (System.Windows.Forms.FormWindowState.Minimized == WindowState)
                {
                    WindowState = System.Windows.Forms.FormWindowState.Normal;
                }
                if (!this.Visible)
                {
                    Show();
                }
                Activate();
                this.Focus();
            }
        }

        /// <summary>
        /// NotifyIcon.Text accepts at most 63 characters on .NET Framework, so the tooltip keeps
        /// only the first 63 of a longer message.
        /// </summary>
        public void SetLoggedInText()
        {
            string statusString;
            if (State.LoggedIn != AppData.Instance.State)
            {
                statusString = "You are not logged in.";
            }
            else
            {
                statusString = string.Format("You're logged in as {0}.", AppData.Instance.UserName);
            }
            notifyIcon.Text = statusString.Length > 63 ? statusString.Substring(0, 63) : statusString;
            // The status screen gets the full text, while the tooltip gets the possibly shortened
            // one.
            userControlStatus.SetStatus(statusString);
        }

        /// <summary>
        /// Entering this state also hides the window to the tray; callers that want the window
        /// visible call SetResidentMode(false) afterwards, as SwitchToUserAccounts does.
        /// </summary>
        public void SwitchToLoggedInState()
        {
            AppData.Instance.State = State.LoggedIn;
            notifyIcon.ContextMenu = menuLoggedIn;
            SetLoggedInText();
            SetResidentMode(true);
            SwitchToStatus();
        }

        private void SwitchToLoggedOutState()
        {
            AppData.Instance.State = State.LoggedOut;
            notifyIcon.ContextMenu = menuLoggedOut;
            SetLoggedInText();
        }

        /// <summary>
        /// Clears every child control, including designer-added ones, and sizes the window to fit
        /// the new screen. The minimum size is the screen's minimum plus the frame. For example, a
        /// 261x210 window with a 245x171 client area has a 16x39 frame, so a screen with minimum
        /// 200x150 gives a window minimum of 216x189.
        /// </summary>
        protected void SwitchToUserControl(UserControl userControl)
        {
            Controls.Clear();

            Size normalMinSize = Size;
            normalMinSize -= ClientSize;
            MinimumSize = userControl.MinimumSize + normalMinSize;

            SuspendLayout();
            
            // The client area is set while layout is suspended, so the control is added at its own
            // size before anchoring makes it follow later resizes.
            ClientSize = userControl.Size;

            Controls.Add(userControl);
            userControl.Anchor =
                AnchorStyles.Top |
                AnchorStyles.Bottom |
                AnchorStyles.Left |
                AnchorStyles.Right;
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
            userControlStatus.UpdateButtonStatus();
        }

        protected void SwitchToRouterPassword()
        {
            SwitchToUserControl(userControlRouterPassword);
            // Restart is called on every switch, so the password screen starts over each time
            // detection reports a bad password.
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

        private delegate void SwitchToRouterPasswordFormDelegate();
        /// <summary>
        /// Can be called from detection threads; off the UI thread it re-posts itself with
        /// BeginInvoke and returns at once, so the switch happens later on the UI thread.
        /// </summary>
        private void SwitchToRouterPasswordThreadSafe()
        {
            if (InvokeRequired)
            {
                this.BeginInvoke(new SwitchToRouterPasswordFormDelegate(SwitchToRouterPasswordThreadSafe));
            }
            else
            {
                SwitchToRouterPassword();
            }
        }

        protected void About_Click(object sender, EventArgs e)
        {
            Util.LaunchBrowser(AppData.WEBSITE_LEARN_MORE_URL);
        }

        protected void ManageSettings_Click(object sender, EventArgs e)
        {
            string url = AppData.Instance.AccountLoginUrl;
            Util.LaunchBrowser(url);
        }

        protected void Status_Click(object sender, EventArgs e)
        {
            SwitchToStatus();
            SetResidentMode(false);
        }

        /// <summary>
        /// When logged out, the startup screen comes back and router detection runs again on a pool
        /// thread. When logged in, it just shows the status screen. Both cases then un-hide the
        /// window.
        /// </summary>
        protected void NotifyIcon_DoubleClick(object sender, EventArgs e)
        {
            if (State.LoggedOut == AppData.Instance.State)
            {
                SetStatusThreadSafe("Status: detecting the router", WebsiteErrors.NoError, false);
                SwitchToStartup();
                new SetupDetectionDelegate(SetupDetectionBackground).BeginInvoke(null, null);
            }
            else
            {
                SwitchToStatus();
            }
            SetResidentMode(false);
        }

        private void LogOut_Click(object sender, EventArgs e)
        {
            LogOut();
        }

        protected void LogIn_Click(object sender, EventArgs e)
        {
            // Login from the tray menu takes the same path as a double-click, which re-runs
            // detection while logged out.
            NotifyIcon_DoubleClick(sender, e);
        }


        private delegate void LogoutFinishedDelegate();
        /// <summary>
        /// Stops the notice progress bar, marks the app logged out and shows the status screen,
        /// always on the UI thread.
        /// </summary>
        public void LogOutFinishedThreadSafe()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new LogoutFinishedDelegate(LogOutFinishedThreadSafe));
            }
            else
            {
                userControlInfoNotice.ProgressStop();
                SwitchToLoggedOutState();
                SwitchToStatus();
            }
        }

        private delegate void LogOutDelegate();
        /// <summary>
        /// Runs on a pool thread started by LogOut. It authenticates to the router and deletes this
        /// computer's MAC address entry. Any non-zero result from either call shows the long error
        /// screen, and logged-in state is kept.
        /// </summary>
        public void LogOutBackground()
        {
            RouterControl control = new RouterControl();
            control.Debug = true;

            int tryRet = AppData.Instance.TryAuthenticate(control);
            if (0 != tryRet)
            {
                userControlStartupLongError.ShowLongErrorThreadSafe();
                return;
            }
            // ConfigurationStarted and ConfigurationFinished are paired on every path past this
            // point, including the failed delete.
            control.ConfigurationStarted();
            string macAddress = AppData.Instance.MacAddress;
            int deleteRet = control.DeleteMACAddress(macAddress);
            if (0 != deleteRet)
            {
                control.ConfigurationFinished();
                userControlStartupLongError.ShowLongErrorThreadSafe();
                return;
            }
            control.ConfigurationFinished();
            LogOutFinishedThreadSafe();
        }

        /// <summary>
        /// The notice screen and visible window come first, so the user sees progress while
        /// LogOutBackground works off the UI thread.
        /// </summary>
        public void LogOut()
        {
            userControlInfoNotice.SetStatus("Status: logging out...");
            userControlInfoNotice.ProgressStart();
            SwitchToInfoNotice();
            SetResidentMode(false);

            new LogOutDelegate(LogOutBackground).BeginInvoke(null, null);
        }
                
        public void InfoNotice_Ok_Click(object sender, EventArgs e)
        {
            SetResidentMode(true);
        }

        protected void Exit_Click(object sender, EventArgs e)
        {
            ExitApp();
        }

        /// <summary>
        /// forceExit must be set before Application.Exit, which raises FormClosing; otherwise the
        /// handler would cancel the close and hide to the tray.
        /// </summary>
        public void ExitApp()
        {
            forceExit = true;
            Application.Exit();
        }
        
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_QUERYENDSESSION)
            {
                forceExit = true;
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Lets the close go ahead when forceExit is set, in disable mode, or when the startup
        /// screen holds an error. Otherwise it cancels the close and hides to the tray. A user name
        /// known while State is not LoggedIn is first promoted to the logged-in state, which also
        /// hides the window.
        /// </summary>
        private void FormMain_FormClosing(object sender, CancelEventArgs e)
        {
            bool doExit = forceExit;
            if (AppData.Instance.DisableParentalControlsMode)
            {
                doExit = true;
            }
            if (WebsiteErrors.NoError != userControlStartup.CurrentError)
            {
                doExit = true;
            }

            if (doExit)
            {
                return;
            }

            if (AppData.Instance.UserName != null && State.LoggedIn != AppData.Instance.State)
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
        /// Tells the router to map this computer's MAC address to the chosen account's device id.
        /// Only if that returns 0 does it record the user name and enter the logged-in state;
        /// otherwise it shows a message and state is unchanged.
        /// </summary>
        public void LoginUser(string userName, string pwd, string deviceId)
        {

            RouterControl control = new RouterControl();
            AppData.Instance.TryAuthenticate(control);
            control.ConfigurationStarted();
            string macAddress = AppData.Instance.MacAddress;
            int setDeviceId = control.SetDNSMasqDeviceID(macAddress, deviceId);
            control.ConfigurationFinished();

            if (0 != setDeviceId)
            {
                string s = "Failed to associate with router. Please reconnect your router and/or restart the User Utility";
                MessageBox.Show(s);
                return;
            }

            AppData.Instance.UserName = userName;
            MessageBox.Show(string.Format("You've logged in succesfully as {0}", userName));
            SwitchToLoggedInState();
        }
 
        private delegate void ShowLongErrorDelegate();
        private void ShowLongErrorThreadSafe()
        {
            userControlStartupLongError.ShowLongErrorThreadSafe();
        }

        #region Progress

        private delegate void SetStatusThreadSafeDelegate(string s, WebsiteErrors error, bool stopProgress);
        /// <summary>
        /// Forwards the text, the error kind and whether to stop the progress bar to the startup
        /// screen's own thread-safe setter, so background threads can call it.
        /// </summary>
        private void SetStatusThreadSafe(string s, WebsiteErrors error, bool stopProgress)
        {
            userControlStartup.SetStatusThreadSafe(s, error, stopProgress);
        }
        #endregion

        #region Auto upgrade
        /// <summary>
        /// Filled by LitJson from the upgrade service's reply; the field names must match the JSON
        /// keys.
        /// </summary>
        struct UpgradeJsonResponse
        {
            public bool upgrade;
            public bool force;
            public string version;
            public string download;
        }

        private delegate void AutoUpgradeCheckDelegate();

        /// <summary>
        /// Checks at most once per calendar day. The last check at 23:00 on Dec 31 and now at 01:00
        /// on Jan 1 differ in Year, so it checks. Two times on the same day match in both Year and
        /// DayOfYear, so it returns.
        /// </summary>
        public void AutoUpgradeCheckBackground()
        {
            DateTime now = DateTime.Now;
            DateTime lastUpdateDate = AppData.Instance.LastAutoUpdateCheck;
            bool shouldCheck = false;
            if (lastUpdateDate.Year != now.Year || lastUpdateDate.DayOfYear != now.DayOfYear)
            {
                shouldCheck = true;
            }
            if (!shouldCheck)
            {
                return;
            }

            // The date is stored before the request, so a failed request still counts as today's
            // check.
            AppData.Instance.LastAutoUpdateCheck = now;

            string url;

            if (AppData.Instance.TestAutoUpdate)
            {
                // Test mode reports a fixed old version so the service offers an upgrade.
                url = string.Format("?version={0}&id={1}",
                    "0.9",
                    AppData.Instance.UniqueId);
            }
            else
            {
                url = string.Format("?version={0}&id={1}",
                    ProgramVersion.APP_VERSION,
                    AppData.Instance.UniqueId);
            }

            url = AppData.AUTO_UPDATE_BASE_URL + url;

            UpgradeJsonResponse response;
            try
            {
                WebRequest wr = WebRequest.Create(url);
                using (HttpWebResponse webResponse = (HttpWebResponse)wr.GetResponse())
                using (Stream stream = webResponse.GetResponseStream())
                using (StreamReader sr = new StreamReader(stream))
                {
                    string responseString = sr.ReadToEnd();

                    response = JsonMapper.ToObject<UpgradeJsonResponse>(responseString);
                }
            }
            catch
            {
                return;
            }

            if (!response.upgrade)
            {
                return;
            }

            // Only an absolute http or https address is opened in the browser; anything else skips
            // the prompt.
            if (!IsWebUrl(response.download))
            {
                return;
            }

            ShowUpgradeAvailableThreadSafe(response.force, response.version, response.download);
        }

        private static bool IsWebUrl(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri) &&
                (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        private delegate void ShowUpgradeAvailableDelegate(bool force, string version, string downloadUrl);
        /// <summary>
        /// A forced upgrade shows a message, opens the download page and exits the app. Otherwise
        /// the download page opens only when the user answers Yes.
        /// </summary>
        private void ShowUpgradeAvailableThreadSafe(bool force, string version, string downloadUrl)
        {
            if (InvokeRequired)
            {
                this.BeginInvoke(new ShowUpgradeAvailableDelegate(ShowUpgradeAvailableThreadSafe), force, version, downloadUrl);
                return;
            }

            string s;
            if (force)
            {
                s = string.Format("You need to update to version {0}.", version);
                MessageBox.Show(s);

                Util.LaunchBrowser(downloadUrl);
                ExitApp();
                return;
            }

            s = string.Format("New version {0} is available. Do you want to update?", version);
            DialogResult result = MessageBox.Show(s, "Update available", MessageBoxButtons.YesNo);
            if (DialogResult.Yes == result)
            {
                Util.LaunchBrowser(downloadUrl);
            }
        }
        #endregion

        #region Router detection

        /// <summary>
        /// Resolves the router's login host name and looks up the MAC address for its address. On
        /// success it stores the MAC in AppData for the later router calls.
        /// </summary>
        private RouterErrors DetectMacAddress()
        {
            IPAddress[] serverAddresses;
            try
            {
                serverAddresses = Dns.GetHostAddresses(AppData.ROUTER_LOGIN);
            }
            catch (SocketException result)
            {
                // An unknown name means no such router on this network; any other socket error is
                // treated as no network at all.
                if (SocketError.HostNotFound == result.SocketErrorCode)
                {
                    return RouterErrors.NoRouter;
                }
                else
                {
                    return RouterErrors.NoNetwork;
                }
            }

            // Exactly one address is required; both zero and two or more results count as no
            // router.
            if (serverAddresses.Length != 1)
            {
                return RouterErrors.NoRouter;
            }
            string macAddress = Util.GetMacAddressForIpAddress(serverAddresses[0]);
            if (macAddress == null)
            {
                return RouterErrors.NoRouter;
            }
            AppData.Instance.MacAddress = macAddress;

            return RouterErrors.NoError;
        }

        /// <summary>
        /// Runs the checks in order and stops at the first failure: reachable network, router MAC,
        /// router login, parental controls enabled, and a "default" device id. The ForcedFailure
        /// test switches are checked in that same order, so each simulates its stage.
        /// </summary>
        private RouterErrors RouterDetect(out string parentDeviceId)
        {
            parentDeviceId = null;

            if (ForcedFailureType.NoNetwork == AppData.Instance.ForcedFailure)
            {
                return RouterErrors.NoNetwork;
            }

            RouterErrors detectMac = DetectMacAddress();
            if (RouterErrors.NoError != detectMac)
            {
                return detectMac;
            }

            if (ForcedFailureType.NoRouter == AppData.Instance.ForcedFailure)
            {
                return RouterErrors.NoRouter;
            }

            RouterControl control = new RouterControl();
            int tryRet = AppData.Instance.TryAuthenticate(control);
            // TryAuthenticate returning 401 means a wrong router password; any other non-zero
            // value is an unknown error.
            if ((int)HttpStatusCode.Unauthorized == tryRet)
            {
                return RouterErrors.InvalidRouterPassword;
            }
            if (ForcedFailureType.InvalidPassword == AppData.Instance.ForcedFailure)
            {
                return RouterErrors.InvalidRouterPassword;
            }
            if (0 != tryRet)
            {
                return RouterErrors.Unknown;
            }

            control.ConfigurationStarted();
            int pc = control.GetParentalControlEnableStatus();
            // Only a status of exactly 1 counts as enabled.
            if (1 != pc)
            {
                control.ConfigurationFinished();
                return RouterErrors.ParentalControlNotEnabled;
            }
            if (ForcedFailureType.ParentalControlNotEnabled == AppData.Instance.ForcedFailure)
            {
                control.ConfigurationFinished();
                return RouterErrors.ParentalControlNotEnabled;
            }
            parentDeviceId = control.GetDNSMasqDeviceID("default");
            if (parentDeviceId == null)
            {
                control.ConfigurationFinished();
                return RouterErrors.NoDefaultDeviceId;
            }
            if (ForcedFailureType.NoDefaultDeviceId == AppData.Instance.ForcedFailure)
            {
                control.ConfigurationFinished();
                return RouterErrors.NoDefaultDeviceId;
            }
            // May leave null when this computer's MAC has no device id yet;
            // SetupDetectionBackground then skips the current-user lookup.
            AppData.Instance.MyChildDeviceId = control.GetDNSMasqDeviceID(AppData.Instance.MacAddress);

            control.ConfigurationFinished();

            return RouterErrors.NoError;
        }

        #endregion

        #region Setup detection background task
        /// <summary>
        /// When detection finds the app already logged in, it returns to the logged-in state and
        /// shows the window. Otherwise it shows the account list for the user to choose from.
        /// </summary>
        private void SwitchToUserAccounts(string[] accountNames)
        {
            AppData app = AppData.Instance;
            app.AccountNames = accountNames;
            if (State.LoggedIn ==  AppData.Instance.State)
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

        delegate void SetUserAccountsDelegate(string[] userAccounts);
        private void SetUserAccountsThreadSafe(string[] userAccounts)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new SetUserAccountsDelegate(SetUserAccountsThreadSafe), new object[] { userAccounts });
                return;
            }
            SwitchToUserAccounts(userAccounts);
        }

        /// <summary>
        /// Maps a detection result to the startup screen's text and error kind. A wrong password
        /// switches to the password screen, and Unknown shows the long error screen. NoError, and
        /// any value without a branch, changes nothing.
        /// </summary>
        private void SetRouterError(RouterErrors error)
        {
            if (RouterErrors.NoRouter == error)
            {
                SetStatusThreadSafe("Error: could not detect the router", WebsiteErrors.NoRouter, true);
            }
            else if (RouterErrors.NoNetwork == error)
            {
                SetStatusThreadSafe("Error: Internet connection not found", WebsiteErrors.NoNetwork, true);
            }
            else if (RouterErrors.ParentalControlNotEnabled == error)
            {
                SetStatusThreadSafe("Error: Parental Controls not enabled on this router", WebsiteErrors.ParentalControlNotEnabled, true);
            }
            else if (RouterErrors.NoDefaultDeviceId == error)
            {
                SetStatusThreadSafe("Error: We have detected a router change. Please restart the User Utility", WebsiteErrors.NoDefaultDeviceId, true);
            }
            else if (RouterErrors.InvalidRouterPassword == error)
            {
                SwitchToRouterPasswordThreadSafe();
            }
            else if (RouterErrors.Unknown == error)
            {
                ShowLongErrorThreadSafe();
            }
        }

        private delegate void SetupDetectionDelegate();
        private delegate void DisableParentalControlsDelegate();

        private void FailedToDisableParentalControlsMsg()
        {
            SetStatusThreadSafe("Error: failed to disable parental controls", WebsiteErrors.FailedToDisableParentalControls, true);
        }

        private void ParentalControlsDisabledMsg()
        {
            SetStatusThreadSafe("Parental controls have been disabled", WebsiteErrors.NoError, true);
        }

        /// <summary>
        /// Runs in disable mode. A router whose parental controls are already off counts as
        /// success. Other detection errors are reported and stop here. Only on NoError does it turn
        /// parental controls off.
        /// </summary>
        private void DisableParentalControlsBackground()
        {
            if (ForcedFailureType.DisablingParentalControlsFailed == AppData.Instance.ForcedFailure)
            {
                FailedToDisableParentalControlsMsg();
                return;
            }

            string parentDeviceId;
            RouterErrors error = RouterDetect(out parentDeviceId);
            if (RouterErrors.ParentalControlNotEnabled == error)
            {
                ParentalControlsDisabledMsg();
                return;
            }
            SetRouterError(error);
            if (RouterErrors.NoError != error)
            {
                return;
            }

            RouterControl control = new RouterControl();
            control.ConfigurationStarted();
            int setPc = control.SetParentalControlEnable(false);
            if (0 != setPc)
            {
                control.ConfigurationFinished();
                FailedToDisableParentalControlsMsg();
                return;
            }
            control.ConfigurationFinished();

            ParentalControlsDisabledMsg();
        }

        /// <summary>
        /// Detects the router, finds which account this computer belongs to, and downloads the
        /// account names for the parent device. Any failure ends with a message on the startup
        /// screen. Only full success stores ParentDeviceId and moves on to the account screen on
        /// the UI thread.
        /// </summary>
        private void SetupDetectionBackground()
        {
            String parentDeviceId;

            RouterErrors error = RouterDetect(out parentDeviceId);
            SetRouterError(error);
            if (RouterErrors.NoError != error)
            {
                return;
            }

            SetStatusThreadSafe("Status: downloading accounts information", WebsiteErrors.NoError, false);
            // A failure reply to the lookup of the current user is ignored, and UserName keeps its
            // earlier value.
            if (AppData.Instance.MyChildDeviceId != null)
            {
                WebApiResponseString myUser;
                try
                {
                    // A thrown exception from either web call is reported as no network.
                    myUser = WebsiteApi.GetUserForChildDeviceId(AppData.Instance.MyChildDeviceId);
                }
                catch
                {
                    SetRouterError(RouterErrors.NoNetwork);
                    return;
                }
                if (myUser.status != "failure")
                {
                    AppData.Instance.UserName = myUser.response;
                }
            }

            WebApiResponseStringArray childrenResponse;
            try
            {
                childrenResponse = WebsiteApi.GetUsersForDeviceId(parentDeviceId);
            }
            catch
            {
                SetRouterError(RouterErrors.NoNetwork);
                return;
            }

            bool noUsers = false;
            if (ForcedFailureType.NoUserAccounts == AppData.Instance.ForcedFailure)
            {
                noUsers = true;
            }
            // A failure with error code 4012 is reported as no accounts configured, not as a
            // generic failure.
            if (childrenResponse.status == "failure" && childrenResponse.error == 4012)
            {
                noUsers = true;
            }

            if (noUsers)
            {
                SetStatusThreadSafe("Error: no user accounts configured for this device", WebsiteErrors.NoUserAccountsConfigured, true);
                return;
            }
            if (childrenResponse.status == "failure")
            {
                SetStatusThreadSafe(string.Format("device_children_get failed: {0} ({1})", childrenResponse.error_message, childrenResponse.error), WebsiteErrors.Unknown, true);
                return;
            }

            string[] userAccounts = childrenResponse.response;
            if (null == userAccounts)
            {
                SetStatusThreadSafe("Error: couldn't download information about user accounts", WebsiteErrors.FailedDownloadUserAccounts, true);
                return;
            }

            AppData.Instance.ParentDeviceId = parentDeviceId;
            SetUserAccountsThreadSafe(userAccounts);
        }
        #endregion

        /// <summary>
        /// In disable mode only the disable task runs, under a different title. Otherwise the
        /// upgrade check and router detection start on separate pool threads and can finish in
        /// either order.
        /// </summary>
        public void Start()
        {
            if (AppData.Instance.DisableParentalControlsMode)
            {
                this.Text = "Live Parental Controls Disabler";
                SetStatusThreadSafe("Status: disabling parental controls on the router", WebsiteErrors.NoError, false);
                new DisableParentalControlsDelegate(DisableParentalControlsBackground).BeginInvoke(null, null);
                return;
            }

            SetStatusThreadSafe("Status: detecting the router", WebsiteErrors.NoError, false);
            new AutoUpgradeCheckDelegate(AutoUpgradeCheckBackground).BeginInvoke(null, null);
            new SetupDetectionDelegate(SetupDetectionBackground).BeginInvoke(null, null);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(138, 110);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(245, 171);
            this.Controls.Add(this.button1);
            this.Name = "FormMain";
            this.Text = "ZENTAVEL Live Parental Controls User Utility";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
