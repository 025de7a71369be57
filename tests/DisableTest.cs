/*
 * Runs the program in disable mode and checks that it switches parental controls off in
 * router.json and reports it, whether they were on or off before.
 */
using Xunit;

namespace PririRen.Tests
{
    public class DisableTest : ProgramTest
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DisableModeSwitchesParentalControlsOff(bool enabledBefore)
        {
            // For the false row router.json starts with parental controls already off.
            if (!enabledBefore) Change("router.json", "\"parental_controls\": true", "\"parental_controls\": false");
            // Set before the window is built; the disable-mode status and the title shown below
            // are both expected from this flag.
            AppData.Instance.DisableParentalControlsMode = true;
            window = new ProgramWindow();
            Assert.Equal("Status: disabling parental controls on the router", window.Start());
            Assert.Equal("Live Parental Controls Disabler", window.Ui(() => window.Form.Text));
            window.WaitFor("userControlStartup", "userControlStartup.labelStatus", "Parental controls have been disabled");
            // Read back from router.json after the success message.
            Assert.False((bool)Router()["parental_controls"]);
        }
    }
}
