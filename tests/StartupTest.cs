using System.Windows.Forms;
using Xunit;

namespace PririRen.Tests
{
    public class StartupTest
    {
        [Fact]
        public void StartShowsTheStartupPanelAndItsStatusChanges()
        {
            using (ProgramWindow window = new ProgramWindow())
            {
                Assert.Equal("Status: detecting the router", window.Start());
                Assert.Equal("ZENTAVEL Live Parental Controls User Utility 1.0b40", window.Ui(() => window.Form.Text));
                window.WaitFor(() => window.Get<Control>("userControlStartup.labelStatus").Text != "Status: detecting the router", "a new status");
            }
        }
    }
}
