/*
 * Forces each failure in AppData and checks that startup ends on its message.
 */
using Xunit;

namespace PririRen.Tests
{
    public class ForcedFailureTest : ProgramTest
    {
        [Theory]
        [InlineData(0, "userControlStartup.labelStatus", "Error: Internet connection not found")]
        [InlineData(1, "userControlStartup.labelStatus", "Error: could not detect the router")]
        [InlineData(2, "userControlRouterPassword.labelPrompt", "Enter your router's administrator user name and password:")]
        [InlineData(3, "userControlStartup.labelStatus", "Error: Parental Controls not enabled on this router")]
        [InlineData(4, "userControlStartup.labelStatus", "Error: We have detected a router change. Please restart the User Utility")]
        [InlineData(5, "userControlStartup.labelStatus", "Error: no user accounts configured for this device")]
        [InlineData(6, "userControlStartup.labelStatus", "Error: failed to disable parental controls")]
        public void EachForcedFailureEndsOnItsMessage(int failure, string path, string message)
        {
            // The integers are cast to ForcedFailureType, so each row depends on that enum's
            // member order.
            AppData.Instance.ForcedFailure = (ForcedFailureType)failure;
            // Only row 6 runs in disable mode, where the failure to disable parental controls can
            // happen.
            AppData.Instance.DisableParentalControlsMode = failure == 6;
            // The panel to wait for is the part of the path before its first dot; row 2 ends on
            // the router password panel.
            Start().WaitFor(path.Split('.')[0], path, message);
        }
    }
}
