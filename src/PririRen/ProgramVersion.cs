/*
   Automatically generated on 08/06/2011 at 12:58:14
*/
using System;

namespace PririRen
{
    class ProgramVersion
    {
        public ProgramVersion()
        {
        }

        /// <summary>
        /// Version text of the program, held in this static field.
        /// </summary>
        public static String APP_VERSION = "1.0b40";
    }
}
