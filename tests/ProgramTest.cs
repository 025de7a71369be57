using System;
using System.IO;
using System.Linq;
using LitJson;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PririRen.Tests
{
    /// <summary>
    /// Each test starts from the stand-ins' own data files (test.sh copies them to the folder in
    /// PRIRIREN_STANDINS) and from a program that nobody is logged in to, with today's update check
    /// done.
    /// </summary>
    public abstract class ProgramTest : IDisposable
    {
        static readonly string Standins = Environment.GetEnvironmentVariable("PRIRIREN_STANDINS");
        static readonly string[] DataFiles = { "router.json", "accounts.json", "updates.json" };
        static readonly string[] Data = DataFiles.Select(f => File.ReadAllText(Path.Combine(Standins, f))).ToArray();
        protected static readonly string BrowserLog = Environment.GetEnvironmentVariable("PRIRIREN_BROWSER_LOG");

        internal ProgramWindow window;

        protected ProgramTest()
        {
            for (int i = 0; i < DataFiles.Length; i++)
            {
                File.WriteAllText(Path.Combine(Standins, DataFiles[i]), Data[i]);
            }
            File.Delete(BrowserLog);
            AppData appData = AppData.Instance;
            appData.UserName = null;
            appData.MyChildDeviceId = null;
            appData.ForcedFailure = ForcedFailureType.NoForcedFailure;
            appData.DisableParentalControlsMode = false;
            appData.SimulateNonDefaultRouterPassword = false;
            appData.UseOldAuth = false;
            appData.TestAutoUpdate = false;
            appData.RouterUserName = null;
            appData.RouterPassword = null;
            appData.LastAutoUpdateCheck = DateTime.Now;
        }

        /// <summary>
        /// Opens the main window and starts detection.
        /// </summary>
        internal ProgramWindow Start()
        {
            window = new ProgramWindow();
            window.Start();
            return window;
        }

        /// <summary>
        /// The URLs that the browser stand-in was given, once it has written them.
        /// </summary>
        protected static string[] Browsed()
        {
            for (int i = 0; i < 200 && !File.Exists(BrowserLog); i++) System.Threading.Thread.Sleep(100);
            return File.ReadAllLines(BrowserLog);
        }

        /// <summary>
        /// Points one of AppData's addresses elsewhere while the action runs.
        /// </summary>
        protected static void With(ref string address, string value, Action action)
        {
            string old = address;
            address = value;
            try
            {
                action();
            }
            finally
            {
                address = old;
            }
        }

        /// <summary>
        /// Replaces text in a stand-in's data file.
        /// </summary>
        protected static void Change(string file, string text, string by)
        {
            string path = Path.Combine(Standins, file);
            string data = File.ReadAllText(path);
            Assert.Contains(text, data);
            File.WriteAllText(path, data.Replace(text, by));
        }

        protected static JsonData Router()
        {
            return JsonMapper.ToObject(File.ReadAllText(Path.Combine(Standins, "router.json")));
        }

        /// <summary>
        /// Waits for detection to end on the login panel.
        /// </summary>
        internal void WaitForAccounts()
        {
            window.WaitFor(() => window.Shows("userControlMain"), "the account list");
        }

        public void Dispose()
        {
            if (window != null) window.Dispose();
        }
    }
}
