/*
 * Checks the router credentials panel: answering it saves the credentials and goes on to the
 * accounts, and Cancel hides the window.
 */
using System.Windows.Forms;
using Xunit;

namespace PririRen.Tests
{
    public class RouterPasswordTest : ProgramTest
    {
        [Fact]
        public void ARefusedRouterLoginAsksForTheCredentialsSavesThemAndGoesOn()
        {
            // Makes the router refuse the default credentials, which brings up the panel with the
            // user name filled in.
            AppData.Instance.SimulateNonDefaultRouterPassword = true;
            Start().WaitFor("userControlRouterPassword", "userControlRouterPassword.labelPrompt", "Enter your router's administrator user name and password:");
            Assert.Equal("admin", window.Text("userControlRouterPassword.textBoxUserName"));

            // These are the credentials the router accepts in LoggerTest; the account list
            // appearing shows they were used.
            window.Ui(() => window.Get<TextBox>("userControlRouterPassword.textBoxPassword").Text = "password");
            window.Click("userControlRouterPassword.buttonOk");
            WaitForAccounts();
            Assert.Equal("admin", AppData.Instance.RouterUserName);
            Assert.Equal("password", AppData.Instance.RouterPassword);
        }

        [Fact]
        public void CancelGoesToTheTray()
        {
            // A forced invalid password reaches the same panel.
            AppData.Instance.ForcedFailure = ForcedFailureType.InvalidPassword;
            Start().WaitFor(() => window.Shows("userControlRouterPassword"), "the router password panel");
            window.Click("userControlRouterPassword.buttonCancel");
            // Cancel leaves the program running with the window hidden.
            window.WaitFor(() => !window.Form.Visible, "the window to go to the tray");
        }
    }
}
