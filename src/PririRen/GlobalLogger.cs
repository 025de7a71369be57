/*
 * Static front for one shared Logger set through the Logger property; every call forwards to it
 * and is dropped silently while none is set.
 */
using System;
using System.Collections.Specialized;

namespace PririRen
{
    class GlobalLogger
    {
        static public void Log(String s)
        {
            if (logger_ != null) logger_.Log(s);
        }

        /// <summary>
        /// Only the message is logged, not the exception type or stack trace.
        /// </summary>
        static public void Log(Exception e)
        {
            Log(e.Message);
        }

        static public void Log(NameValueCollection nvc)
        {
            if (logger_ != null) logger_.Log(nvc);
        }

        static public void LogExistingToFile(String filePath)
        {
            if (logger_ != null) logger_.LogExistingToFile(filePath);
        }

        static public Logger logger_;
        static public Logger Logger
        {
            get { return logger_; }
            set { logger_ = value;  }
        }
    }
}
