/*
 * Drives the tray's logged-out context menu and the window's close behaviour, running each click
 * on the UI thread through window.Ui. The menu items are clicked by index, so the test depends on
 * their order: learn-more link, status, show window, exit.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace PririRen.Tests
{
    public class TrayTest : ProgramTest
    {
        [Fact]
        public void TheTrayItemsDoWhatTheyAreWiredTo()
        {
            Start();
            WaitForAccounts();
            Menu.MenuItemCollection items = window.Get<ContextMenu>("menuLoggedOut").MenuItems;

            window.Ui(() => items[0].PerformClick());
            Assert.Equal(new[] { AppData.WEBSITE_LEARN_MORE_URL }, Browsed());

            window.Ui(() => items[1].PerformClick());
            window.WaitFor("userControlStatus", "userControlStatus.labelStatus", "You are not logged in.");
            window.Click("userControlStatus.buttonOk");
            // After OK, the window is expected to be hidden and the tray icon shown.
            window.WaitFor(() => !window.Form.Visible && window.Get<NotifyIcon>("notifyIcon").Visible, "the window to go to the tray");

            // The click and the visibility check run in one Ui call, so the check sees the state
            // right after the click.
            Assert.True(window.Ui(() =>
            {
                items[2].PerformClick();
                return window.Form.Visible && window.Shows("userControlStartup");
            }));
            WaitForAccounts();

            window.Ui(() => items[3].PerformClick());
            Assert.True(window.Ended());
        }

        [Fact]
        public void ClosingTheWindowHidesItToTheTrayUnlessStartupFailed()
        {
            Start();
            WaitForAccounts();
            // After a normal startup, closing only hides the window.
            window.Ui(() => window.Form.Close());
            Assert.False(window.Ui(() => window.Form.Visible));

            // Once startup has reported the no-router error, closing ends the program.
            window.Ui(() => window.Get<UserControlStartup>("userControlStartup").SetStatusThreadSafe("Error", WebsiteErrors.NoRouter, true));
            window.Ui(() => window.Form.Close());
            Assert.True(window.Ended());
        }
    }
}
