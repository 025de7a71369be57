/*
 * Holds the version string that Program writes into its start and finish log lines.
 */
namespace PririRen
{
    class ProgramVersion
    {
        public static string APP_VERSION = "2.1.6";
    }
}
