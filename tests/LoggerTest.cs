/*
 * Checks what Logger writes: the router's and the web service's lines with passwords and the API
 * key masked, and lines kept in memory before a file was chosen.
 */
using System.Collections.Specialized;
using System.IO;
using Xunit;

namespace PririRen.Tests
{
    public class LoggerTest
    {
        [Fact]
        public void TheLogFileGetsTheProgramsLinesWithThePasswordsMasked()
        {
            string path = Path.GetTempFileName();
            Logger logger = new Logger();
            logger.SetFileToLog(path);
            // Routes GlobalLogger to this file; the finally block sets it back to null so other
            // tests don't write here.
            GlobalLogger.Logger = logger;
            try
            {
                RouterControl router = new RouterControl();
                // The router lines expected below are taken from a RouterControl with Debug on.
                router.Debug = true;
                Assert.Equal(0, router.Authenticate("admin", "password"));
                // Its result is ignored; only the field line that WebsiteApi.Call logs before
                // posting is checked.
                WebsiteApi.GetUsersForDeviceId("PARENT-7F3A21");
            }
            finally
            {
                GlobalLogger.Logger = null;
            }
            string log = File.ReadAllText(path);
            Assert.Contains("<NewUsername>admin</NewUsername>", log);
            Assert.Contains("<NewPassword>***</NewPassword>", log);
            Assert.Contains("<ResponseCode>0</ResponseCode>", log);
            Assert.Contains("api_key : ***, method : device_children_get, device_id : PARENT-7F3A21, ", log);
            Assert.DoesNotContain(">password<", log);
        }

        [Fact]
        public void MaskingCoversTheWholeLineAndOnlyTheExactFieldNames()
        {
            Logger logger = new Logger();
            // Two password elements on one line become a single masked element, so the text
            // between them is lost too.
            logger.Log("<NewPassword>a</NewPassword> <NewPassword>b</NewPassword>");
            Assert.Equal("<NewPassword>***</NewPassword>", logger.Logs[0]);

            // An ordinal comparer keeps password and Password as separate keys; the default
            // comparer ignores case and would merge them.
            NameValueCollection fields = new NameValueCollection(System.StringComparer.Ordinal);
            fields.Add("password", "secret");
            fields.Add("Password", "shown");
            fields.Add("api_key", "key");
            fields.Add("empty", null);
            // Only exact names are masked, and a null value is written as (no value).
            Assert.Equal("password : ***, Password : shown, api_key : ***, empty (no value)", Logger.NameValueCollectionAsString(fields));
        }

        [Fact]
        public void LinesFromBeforeAFileWasSetCanBeWrittenLater()
        {
            string path = Path.GetTempFileName();
            Logger logger = new Logger();
            logger.Log("first");
            logger.Log("second");
            // Writes the lines kept so far in the order they were logged.
            logger.LogExistingToFile(path);
            Assert.Equal(new[] { "first", "second" }, File.ReadAllLines(path));
        }
    }
}
