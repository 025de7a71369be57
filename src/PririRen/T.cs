using System;
using System.Globalization;

namespace PririRen
{
    /// <summary>
    /// Translates the program's English texts through the table in Translations.
    /// </summary>
    class T
    {
        static int currentLanguageIdx = 0;

        /// <summary>
        /// Returns the current language's text for an English text; an unknown text comes back as
        /// it is.
        /// </summary>
        public static String S(String s)
        {
            for (int i = 0; i < Translations.StringsCount; i++)
            {
                if (s == Translations.Strings[i])
                {
                    return Translations.Strings[i + currentLanguageIdx * Translations.StringsCount];
                }
            }
            return s;
        }

        /// <summary>
        /// Picks the language of the user interface culture, so de-AT gives German; a language
        /// without a block in Translations gives English.
        /// </summary>
        public static void SetCurrentLanguageBasedOnCurrentLocale()
        {
            String lang = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            currentLanguageIdx = Math.Max(0, Array.IndexOf(Translations.Languages, lang));
        }
    }
}
