/*
   Automatically generated on 12.01.2010 at 10:37:58 
*/
using System;

namespace PririRen
{
    /// <summary>
    /// Static table of user-interface strings; every member is static, so no instance is needed.
    /// </summary>
    class Translations
    {
        public Translations()
        {
        }

        /// <summary>
        /// This order fixes the block order in Strings: the English block comes first and the
        /// German block second.
        /// </summary>
        public static String[] Languages = { "en", "de" };

        /// <summary>
        /// Entries per language block; Strings holds Languages.Length times this, here 2 × 40 = 80
        /// entries.
        /// </summary>
        public static int StringsCount = 40;

        /// <summary>
        /// Entry k of every block is the same message, so message k in language L sits at L *
        /// StringsCount + k; e.g. Cancel is 1 and its German form is 41. German entry 0 reads Info
        /// where the English reads About. Braces mark placeholders: entry 12 carries {0} and {1} in
        /// both blocks, and a translation must keep them. Adding a message means inserting it at
        /// the same position in every block and raising StringsCount.
        /// </summary>
        public static String[] Strings = { "About", "Cancel", "Enter your router's administrator user name and password:", "Error: Internet connection not found", "Error: Parental Controls not enabled on this router", "Error: We have detected a router change. Please restart the User Utility", "Error: could not detect the router", "Error: couldn't download information about user accounts", "Error: failed to disable parental controls", "Error: no user accounts configured for this device", "Exit", "Failed to associate with router. Please reconnect your router and/or restart the User Utility", "Failed to obtain user accounts: {0} ({1})", "Learn more about Live Parental Controls", "Learn more about this error", "Live Parental Controls Disabler", "Log out", "Login", "Login as:", "Looks like there's no internet connectivity", "Manage Settings", "ZENTAVEL Live Parental Controls User Utility", "New version {0} is available. Do you want to update?", "OK", "Parental controls have been disabled", "Password:", "Status", "Status: detecting the router", "Status: disabling parental controls on the router", "Status: downloading accounts information", "Status: logging out...", "Update available", "User Utility is already running. Please double click on the icon in the system tray.", "User name:", "You are not logged in.", "You have entered an incorrect password for user {0}. Please try again.", "You need to update to version {0}.", "You're logged in", "You're logged in as {0}.", "You've logged in succesfully as {0}", "Info", "Abbrechen", "Geben Sie Administratornamen und -passwort für den Router ein:", "Fehler: Es wurde keine Internetverbindung gefunden", "Fehler: Live Parental Controls ist auf diesem Router nicht aktiviert", "Fehler: Es wurde eine Änderung am Router festgestellt. Starten Sie das Benutzer-Dienstprogramm bitte erneut", "Fehler: Der Router wurde nicht gefunden", "Fehler: Es konnten keine Daten zu Benutzerkonten heruntergeladen werden", "Fehler: Live Parental Controls konnte nicht deaktiviert werden", "Fehler: Für dieses Gerät sind keine Benutzerkonten eingerichtet", "Beenden", "Das Herstellen einer Verbindung zum Router ist fehlgeschlagen. Schließen Sie den Router bitte erneut an und/oder starten Sie das Benutzer-Dienstprogramm", "Folgende Benutzerkonten konnten nicht abgerufen werden: {0} ({1})", "Weitere Informationen zu Live Parental Controls", "Weitere Informationen zu diesem Fehler", "Live Parental Controls – Deaktivierer", "Abmelden", "Anmeldung", "Anmelden als:", "Anscheinend ist keine Internetverbindung vorhanden", "Einstellungen verwalten", "Benutzer-Dienstprogramm ZENTAVEL Live Parental Controls", "Neue Version {0} steht zur Verfügung. Möchten Sie ein Update vornehmen?", "OK", "Live Parental Controls ist deaktiviert", "Passwort:", "Status", "Status: Router wird gesucht", "Status: Live Parental Controls wird auf dem Router deaktiviert", "Status: Kontodaten werden heruntergeladen", "Status: Abmelden", "Update verfügbar", "Benutzer-Dienstprogramm wird bereits ausgeführt. Doppelklicken Sie bitte auf das Symbol in der Taskleiste.", "Benutzername:", "Sie sind nicht angemeldet.", "Sie haben ein falsches Passwort für den Benutzer {0} eingegeben. Versuchen Sie es bitte erneut.", "Sie müssen ein Update auf Version {0} vornehmen.", "Sie sind angemeldet", "Sie sind als {0} angemeldet.", "Sie sind als {0} angemeldet" };
    }
}
