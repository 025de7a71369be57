/*
 * Logs in from the account list and back out, checking the message boxes, AppData's state, the
 * tray menu and the mapping of this computer's MAC address in router.json.
 */
using System.Windows.Forms;
using Xunit;

namespace PririRen.Tests
{
    public class LoginTest : ProgramTest
    {
        void Login(string password)
        {
            window.Ui(() => window.Get<TextBox>("userControlMain.textBoxPassword").Text = password);
            // Post rather than Invoke, since the click opens a modal message box that would block
            // Invoke until answered.
            window.Post(() => window.Get<Button>("userControlMain.buttonLogin").PerformClick());
        }

        [Fact]
        public void AWrongPasswordIsRefusedAndTheRightOneMapsThisComputerToTheAccount()
        {
            Start();
            WaitForAccounts();
            Login("wrong");
            // The message names Anna, the first account in the list; a refused password leaves the
            // state LoggedOut.
            Assert.Equal("You have entered an incorrect password for user Anna. Please try again.", window.AnswerMessageBox(DialogResult.OK));
            Assert.Equal(State.LoggedOut, AppData.Instance.State);

            Login("anna-pass");
            Assert.Equal("You've logged in succesfully as Anna", window.AnswerMessageBox(DialogResult.OK));
            window.WaitFor(() => !window.Form.Visible, "the window to go to the tray");
            // The successful login stores Anna's child device ID under this computer's MAC
            // address.
            Assert.Equal("CHILD-11A0", (string)Router()["device_ids"]["02:70:72:69:72:01"]);
            Assert.Equal(State.LoggedIn, AppData.Instance.State);
            // A reference comparison: the tray icon must use the logged-in menu itself.
            Assert.Same(window.Get<ContextMenu>("menuLoggedIn"), window.Ui(() => window.Get<NotifyIcon>("notifyIcon").ContextMenu));
        }

        [Fact]
        public void TheNextStartFindsTheAccountLoggedInAndLogOutRemovesTheMapping()
        {
            // Mapping this computer to Ben's child device ID beforehand makes startup end on the
            // status panel instead of the account list.
            Change("router.json", "\"default\": \"PARENT-7F3A21\"", "\"default\": \"PARENT-7F3A21\", \"02:70:72:69:72:01\": \"CHILD-22B0\"");
            Start().WaitFor("userControlStatus", "userControlStatus.labelStatus", "You're logged in as Ben.");
            Assert.True(window.Ui(() => window.Get<Button>("userControlStatus.buttonLogOut").Enabled));

            window.Click("userControlStatus.buttonLogOut");
            window.WaitFor("userControlStatus", "userControlStatus.labelStatus", "You are not logged in.");
            // Logging out removes this computer's key from device_ids rather than changing its
            // value.
            Assert.False(Router()["device_ids"].Keys.Contains("02:70:72:69:72:01"));
            Assert.False(window.Ui(() => window.Get<Button>("userControlStatus.buttonLogOut").Enabled));
        }
    }
}
