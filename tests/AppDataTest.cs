using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using Xunit;

namespace PririRen.Tests
{
    public class AppDataTest : ProgramTest
    {
        /// <summary>
        /// This is the file that SaveSettings writes and that a new AppData reads.
        /// </summary>
        static readonly string SettingsPath = Path.Combine(AppData.GetUserDataPath(), "settings.dat");

        /// <summary>
        /// A second AppData, which loads settings.dat as the program does at start.
        /// </summary>
        static AppData Load()
        {
            // The true argument lets Activator call AppData's non-public constructor.
            AppData appData = (AppData)Activator.CreateInstance(typeof(AppData), true);
            // The finalizer of this extra instance is skipped; the test only reads its loaded
            // values.
            GC.SuppressFinalize(appData);
            return appData;
        }

        [Fact]
        public void TheRouterCredentialsAreStoredEncodedAndReadBack()
        {
            AppData.Instance.RouterUserName = "admin";
            AppData.Instance.RouterPassword = "secret-pass";
            AppData.Instance.SaveSettings();

            // The password must not appear as plain UTF-8 text anywhere in the file.
            Assert.DoesNotContain("secret-pass", Encoding.UTF8.GetString(File.ReadAllBytes(SettingsPath)));
            AppData loaded = Load();
            Assert.Equal("admin", loaded.RouterUserName);
            Assert.Equal("secret-pass", loaded.RouterPassword);
            // UniqueId must also survive the save and the load.
            Assert.Equal(AppData.Instance.UniqueId, loaded.UniqueId);
        }

        [Fact]
        public void ASettingsFileWithAnotherTypeIsNotLoaded()
        {
            AppData.Instance.RouterUserName = "admin";
            AppData.Instance.SaveSettings();
            byte[] saved = File.ReadAllBytes(SettingsPath);
            try
            {
                using (FileStream stream = File.Create(SettingsPath))
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    // An int and an empty ArrayList can be deserialized but are not the settings
                    // layout, so loading must fall back to defaults with a new UniqueId.
                    formatter.Serialize(stream, 1);
                    formatter.Serialize(stream, new System.Collections.ArrayList());
                }
                AppData loaded = Load();
                Assert.Null(loaded.RouterUserName);
                Assert.NotEqual(AppData.Instance.UniqueId, loaded.UniqueId);
            }
            finally
            {
                // Restores the saved file so that later tests load real settings.
                File.WriteAllBytes(SettingsPath, saved);
            }
        }

        [Fact]
        public void TryAuthenticateFallsBackToTheDefaultCredentials()
        {
            AppData.Instance.RouterUserName = "admin";
            AppData.Instance.RouterPassword = "wrong";
            // Wrong saved credentials still give 0, because the router accepts the default ones.
            Assert.Equal(0, AppData.Instance.TryAuthenticate(new RouterControl()));

            AppData.Instance.SimulateNonDefaultRouterPassword = true;
            // The result is 401 once the router refuses the defaults too.
            Assert.Equal(401, AppData.Instance.TryAuthenticate(new RouterControl()));
        }

        [Fact]
        public void OldAuthSkipsTheRouter()
        {
            // The router is not reached at this address: -1, unless UseOldAuth skips the router
            // and gives 0.
            With(ref AppData.ROUTER_AUTH_URL, "http://10.77.0.2:81/", () =>
            {
                Assert.Equal(-1, AppData.Instance.TryAuthenticate(new RouterControl()));
                AppData.Instance.UseOldAuth = true;
                Assert.Equal(0, AppData.Instance.TryAuthenticate(new RouterControl()));
            });
        }
    }
}
