/*
 * Collects log lines in memory and, once SetFileToLog has been called, also appends each line to
 * that file. NewPassword elements, and password or api_key fields, are masked before anything is
 * stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Specialized;

namespace PririRen
{
    class Logger
    {
        public Logger()
        {
            // The match is greedy and stays within one line: everything from the first opening tag
            // to the last closing tag on that line becomes ***.
            passRegex_ = new Regex("<NewPassword>.*</NewPassword>", RegexOptions.IgnoreCase);
        }

        public void SetFileToLog(String filePath) { fileToLog_ = filePath; }

        public void Log(String s)
        {
            s = passRegex_.Replace(s, "<NewPassword>***</NewPassword>");
            log_.Add(s);
                
            // The file is opened and closed for each message; unlike LogExistingToFile, a write
            // error here reaches the caller.
            if (fileToLog_ == null) return;

            using (System.IO.StreamWriter file = System.IO.File.AppendText(fileToLog_))
            {
                file.WriteLine(s);
            }
        }

        public void LogExistingToFile(String filePath)
        {
            try
            {
                using (System.IO.StreamWriter file = System.IO.File.AppendText(filePath))
                {
                    foreach (String s in log_)
                    {
                        file.WriteLine(s);
                    }
                }
            }
            catch (Exception)
            { }
        }

        static public String NameValueCollectionAsString(NameValueCollection nvc)
        {
            String res = "";
            for (int i = 0; i < nvc.Count; i++)
            {
                String key = nvc.GetKey(i);
                String[] val = nvc.GetValues(i);
                // Keys match exactly, with case, and only the first value is shown; e.g. a=1 plus
                // a key b with no value give "a : 1, b (no value)".
                if ((key == "password") || (key == "api_key")) res += String.Format("{0} : ***, ", key);
                else if ((val != null) && (val.Length > 0)) res += String.Format("{0} : {1}, ", key, val[0]);
                else res += String.Format("{0} (no value)", key);
            }
            return res;
        }

        public void Log(NameValueCollection nvc)
        {
            this.Log(NameValueCollectionAsString(nvc));
        }

        public List<String> Logs {
            // Returns the live list itself, so Clear also empties what callers hold.
            get { return log_; }
        }
        
        public void Clear()
        {
            log_.Clear();
        }

        private String fileToLog_;
        List<String> log_ = new List<string>();

        private Regex passRegex_;
    }
}
