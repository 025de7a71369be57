/*
 * Drives detection through ProgramWindow and checks where it ends: the account list with the
 * parent device ID and MAC address filled in, or an error panel's message once a data file, the
 * web service's reply, the web service URL or the router URL is changed. The nested WebService
 * stands in a local HttpListener that gives one fixed reply to every request.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace PririRen.Tests
{
    public class DetectionTest : ProgramTest
    {
        [Fact]
        public void StartFindsTheRouterAndEndsOnTheAccountList()
        {
            window = new ProgramWindow();
            Assert.Equal("ZENTAVEL Live Parental Controls User Utility 1.0b40", window.Ui(() => window.Form.Text));
            // Start returns the status label as Form.Start leaves it, before the background
            // detection can change it.
            Assert.Equal("Status: detecting the router", window.Start());
            WaitForAccounts();
            ComboBox accounts = window.Get<ComboBox>("userControlMain.comboBoxAccounts");
            Assert.Equal(new[] { "Anna", "Ben" }, window.Ui(() => accounts.Items.Cast<string>().ToArray()));
            Assert.Equal("PARENT-7F3A21", AppData.Instance.ParentDeviceId);
            // The MAC address is compared in the colon-joined form, six hex pairs.
            Assert.Equal("02:70:72:69:72:01", AppData.Instance.MacAddress);
        }

        [Fact]
        public void ADeviceWithoutAccountsEndsOnItsError()
        {
            // Change replaces every occurrence, so the accounts file no longer lists anything
            // under the parent device ID that the router reports.
            Change("accounts.json", "PARENT-7F3A21", "PARENT-OTHER");
            Start().WaitFor("userControlStartup", "userControlStartup.labelStatus", "Error: no user accounts configured for this device");
            Assert.Equal(WebsiteErrors.NoUserAccountsConfigured, window.Ui(() => window.Get<UserControlStartup>("userControlStartup").CurrentError));
            // The learn-more link is expected to show along with this error.
            Assert.True(window.Ui(() => window.Get<Control>("userControlStartup.linkLabelLearnMore").Visible));
        }

        /// <summary>
        /// A failure reply is shown with its method, message and error number; a success reply
        /// whose response is null ends on the generic download error.
        /// </summary>
        [Theory]
        [InlineData("{\"status\":\"failure\",\"response\":null,\"error\":4100,\"error_message\":\"database down\"}", "device_children_get failed: database down (4100)")]
        [InlineData("{\"status\":\"success\",\"response\":null,\"error\":0,\"error_message\":\"\"}", "Error: couldn't download information about user accounts")]
        public void AnotherReplyOfTheWebServiceEndsOnItsError(string reply, string status)
        {
            using (new WebService(reply))
            {
                // WebsiteApi.Call reads the production URL only while UseDev is off; the test
                // relies on that to reach the local listener on port 18088.
                With(ref AppData.WEBSITE_API_URL_PRODUCTION, "http://127.0.0.1:18088/v1/", () =>
                    Start().WaitFor("userControlStartup", "userControlStartup.labelStatus", status));
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AWebServiceThatCannotBeReachedIsNoNetwork(bool thisComputerHasADeviceId)
        {
            // Both rows end on the same error, whether or not router.json already maps this
            // computer to a child device ID.
            if (thisComputerHasADeviceId)
            {
                Change("router.json", "\"default\": \"PARENT-7F3A21\"", "\"default\": \"PARENT-7F3A21\", \"02:70:72:69:72:01\": \"CHILD-22B0\"");
            }
            // Port 18089 differs from the one WebService listens on.
            With(ref AppData.WEBSITE_API_URL_PRODUCTION, "http://127.0.0.1:18089/v1/", () =>
                Start().WaitFor("userControlStartup", "userControlStartup.labelStatus", "Error: Internet connection not found"));
        }

        [Fact]
        public void ARouterThatDoesNotAnswerShowsTheLongError()
        {
            // A router that does not answer ends on the long error panel, not on the startup
            // panel's status label.
            With(ref AppData.ROUTER_AUTH_URL, "http://10.77.0.2:81/", () =>
                Start().WaitFor("userControlStartupLongError", "userControlStartupLongError.labelError", "Looks like there's no internet connectivity"));
        }

        /// <summary>
        /// Answers every call on 127.0.0.1:18088 with the same reply, in place of the web service.
        /// </summary>
        class WebService : IDisposable
        {
            /// <summary>
            /// Started in the constructor and closed in Dispose; the test's using block ties its
            /// life to one test.
            /// </summary>
            readonly HttpListener listener = new HttpListener();

            public WebService(string reply)
            {
                listener.Prefixes.Add("http://127.0.0.1:18088/");
                listener.Start();
                // A background thread, so a listener that is never disposed cannot keep the test
                // process alive.
                new Thread(() =>
                {
                    while (listener.IsListening)
                    {
                        HttpListenerContext context;
                        // Close in Dispose makes the blocked GetContext throw one of these, which
                        // ends the loop and the thread.
                        try { context = listener.GetContext(); } catch (HttpListenerException) { return; } catch (ObjectDisposedException) { return; }
                        // The request itself is never read, so every method gets the same body.
                        byte[] body = Encoding.UTF8.GetBytes(reply);
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                }) { IsBackground = true }.Start();
            }

            public void Dispose()
            {
                listener.Close();
            }
        }
    }
}
