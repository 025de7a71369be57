using System;

namespace PririRen
{
    /// <summary>
    /// Reply of the web service whose response is a list of strings.
    /// </summary>
    class WebApiResponseStringArray
    {
        public String status;
        public String[] response;
        public int error;
        public String error_message;
    }
}
