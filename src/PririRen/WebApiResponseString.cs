using System;

namespace PririRen
{
    /// <summary>
    /// Reply of the web service whose response is one string. JsonMapper fills the public fields
    /// from the JSON keys of the same names.
    /// </summary>
    class WebApiResponseString
    {
        public String status;
        public String response;
        public int error;
        public String error_message;
    }
}
