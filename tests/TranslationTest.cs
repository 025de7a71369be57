/*
 * Checks two translation paths: T, which takes its language from the thread's UI culture, and
 * Localizer, which is set by language code and looks texts up by key. Both tests reset the
 * language to English in finally so that other tests see the default.
 */
using System.Globalization;
using System.Threading;
using Management;
using Xunit;

namespace PririRen.Tests
{
    public class TranslationTest : ProgramTest
    {
        /// <summary>
        /// The culture is assigned before T is asked to derive its language, so the derivation sees
        /// the new value.
        /// </summary>
        static void SetLanguage(string culture)
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
            T.SetCurrentLanguageBasedOnCurrentLocale();
        }

        [Fact]
        public void AGermanUserInterfaceShowsTheGermanTexts()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                SetLanguage("de-DE");
                // The window is created after the switch, so its title and status are built from
                // the German texts.
                window = new ProgramWindow();
                Assert.Equal("Benutzer-Dienstprogramm ZENTAVEL Live Parental Controls 1.0b40", window.Ui(() => window.Form.Text));
                Assert.Equal("Status: Router wird gesucht", window.Start());
                Assert.Equal("Sie sind als Ben angemeldet.", string.Format(T.S("You're logged in as {0}."), "Ben"));

                // de-AT still gives German, so the match goes by language rather than region; a
                // text missing from the table comes back unchanged, and fr-FR and the invariant
                // culture fall back to English.
                SetLanguage("de-AT");
                Assert.Equal("Beenden", T.S("Exit"));
                Assert.Equal("Not in the table", T.S("Not in the table"));
                SetLanguage("fr-FR");
                Assert.Equal("Exit", T.S("Exit"));
                SetLanguage("");
                Assert.Equal("Exit", T.S("Exit"));
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = culture;
                SetLanguage("en-US");
            }
        }

        [Fact]
        public void TheManagementTableTranslatesByKeyAndLanguage()
        {
            try
            {
                // An unknown code returns false and leaves the current language at de, while a
                // region-specific code such as pt-BR is accepted.
                Assert.True(Localizer.SetCurrentLanguage("de"));
                Assert.Equal("Abbrechen", Localizer.Translate("cancel"));
                Assert.Equal("no.such.key", Localizer.Translate("no.such.key"));
                Assert.False(Localizer.SetCurrentLanguage("xx"));
                Assert.Equal("de", Localizer.GetCurrentLanguage());
                Assert.True(Localizer.SetCurrentLanguage("pt-BR"));
                Assert.Equal("Cancelar", Localizer.Translate("cancel"));
            }
            finally
            {
                Localizer.SetCurrentLanguage("en");
            }
        }
    }
}
