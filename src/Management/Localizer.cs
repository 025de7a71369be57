using System.Globalization;

namespace Management
{
    class Localizer
    {
        /// <summary>
        /// Matching is exact and case-sensitive. An unknown key, or a key with no entry for the
        /// current language, returns the key itself.
        /// </summary>
        public static string Translate(string trans_id)
        {
            // Given the id of a translation return its value for the current language.
            // If no translation apparent return the id.
            for (int i = 0; i < Translations.StringsCount; i++) {
                if (trans_id == Translations.Keys[i]) {
                    // Strings holds one block of StringsCount entries per language. Example: with
                    // 100 keys, key 5 in language 1 is at index 105.
                    int j = i + (CurrentLanguageIdx * Translations.StringsCount);
                    string trans = Translations.Strings[j];
                    if (trans == null) {
                        return trans_id;
                    }
                    return trans;
                }
            }
            return trans_id;
        }

        static string CurrentLanguage = "en";
        static string[] AllowedLanguages = new string[] { "en", "de" };
        static int CurrentLanguageIdx = 0;

        public static bool IsAllowedLanguage(string lang)
        {
            return true;
        }
        public static bool SetCurrentLanguage(string lang)
        {
            // Try to set the current language to the given one
            for (int i = 0; i < Translations.Languages.Length; i++) {
                if (lang == Translations.Languages[i]) {
                    CurrentLanguageIdx = i;
                    CurrentLanguage = lang;
                    return true;
                }
            }
            return false;
        }
        public static string GetCurrentLanguage()
        {
            return CurrentLanguage;
        }
        public static void SetCurrentLanguageBasedOnCurrentLocale()
        {
            // CurrentCulture is language + country, i.e. en-US, de-DE, fr-FR
            CultureInfo cultureInfo = CultureInfo.CurrentUICulture;
            // Keeps only the first two letters of the culture name, so de-AT selects de.
            string l = cultureInfo.Name.Substring(0, 2);
            // this will set only allowed languages
            if (IsAllowedLanguage(l)) {
                SetCurrentLanguage(l);
            }
        }
    }
}
