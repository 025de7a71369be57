/*
 * Turns SOAP response text from a router into result codes or string values. Every public method
 * reads the text of the first element with a given tag via GetElementValue, either directly or
 * through ParseResponseCode. Integer results use -1 when the code is missing. String results are
 * null when ResponseCode is present and non-zero. Each call parses the whole response again, and
 * malformed XML is logged, written to a temp file, shown in a dialog and rethrown.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.IO;

namespace PririRen {
    class SoapResponseParser {
        /// <summary>
        /// Returns the Value of the first child of the first element whose name matches, searched
        /// anywhere in the document; for &lt;ResponseCode&gt;0&lt;/ResponseCode&gt; that is "0".
        /// Null input, no match or an empty element give null, and so does a first child that is an
        /// element rather than text.
        /// </summary>
        private static string GetElementValue(string xml, string elementName) {
            if (xml == null) {
                return null;
            }

            try {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);
                XmlNodeList list = doc.GetElementsByTagName(elementName);
                if (list.Count == 0) {
                    return null;
                }
                XmlNode node = list[0];
                if (!node.HasChildNodes) {
                    return null;
                }

                return node.ChildNodes[0].Value;
            } catch (Exception ex) {
                // Only other way this function can possibly
                // fail is if XML is invalid which, hopefully,
                // doesn't happen
                GlobalLogger.Log(ex.Message);
                GlobalLogger.Log(ex.StackTrace);

                GlobalLogger.Log("Invalid xml:");
                GlobalLogger.Log(xml);

                // The log is written to the temp folder before the dialog opens, so the path shown
                // in the message already exists.
                string tmpDir = Path.GetTempPath();
                string logFile = Path.Combine(tmpDir, "pririrenlog.txt");
                GlobalLogger.LogExistingToFile(logFile);
                string msg = "Problem parsing router response. Please send " + logFile + " file to PririRen support (http://www.vendor-support.example/support/)";
                MessageBox.Show(msg, "Error");
                // The bare throw keeps the original stack trace, so the caller still receives the
                // exception after the user closes the dialog.
                throw;
            }
        }

        /// <summary>
        /// Null input or a missing element gives -1. Non-numeric text makes int.Parse throw here,
        /// outside GetElementValue's catch, so no dialog or log file appears for that case.
        /// </summary>
        public static int ParseResponseCode(string soapResponse) {
            string responseCodeStr = GetElementValue(soapResponse, "ResponseCode");
            if (responseCodeStr == null) {
                return -1;
            }
            return int.Parse(responseCodeStr);
        }

        public static int ParseConfigurationStarted(string soapResponse) {
            return ParseResponseCode(soapResponse);
        }

        public static int ParseConfigurationFinished(string soapResponse) {
            return ParseResponseCode(soapResponse);
        }

        /// <summary>
        /// A response with AuthenticateResponseCode uses that value. Otherwise it falls back to the
        /// ordinary ResponseCode element.
        /// </summary>
        public static int ParseAuthenticate(string soapResponse) {
            if (soapResponse == null) {
                return -1;
            }

            string responseCodeStr = GetElementValue(soapResponse, "AuthenticateResponseCode");
            if (responseCodeStr == null) {
                return ParseResponseCode(soapResponse);
            }
            return int.Parse(responseCodeStr);
        }

        /// <summary>
        /// Only the presence of the element is tested, so a value of "0" also returns true.
        /// </summary>
        public static bool WasAuthenticationFailure(string soapResponse) {
            string responseCodeStr = GetElementValue(soapResponse, "AuthenticateResponseCode");
            if (responseCodeStr == null) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gives -1 unless ResponseCode is exactly 0, which includes a missing ResponseCode. For
        /// example, ResponseCode 0 with ParentalControl 1 returns 1.
        /// </summary>
        public static int ParseGetEnableStatus(string soapResponse) {
            int responseCode = ParseResponseCode(soapResponse);
            if (responseCode != 0) {
                return -1;
            }

            string parentalControlStatusStr = GetElementValue(soapResponse, "ParentalControl");
            if (parentalControlStatusStr == null) {
                return -1;
            }

            return int.Parse(parentalControlStatusStr);
        }

        /// <summary>
        /// Unlike ParseGetEnableStatus, a missing ResponseCode counts as success here. A response
        /// holding only NewDeviceID returns that text.
        /// </summary>
        public static string ParseGetDNSMasqDeviceID(string soapResponse) {
            string responseCodeStr = GetElementValue(soapResponse, "ResponseCode");
            if (responseCodeStr != null && int.Parse(responseCodeStr) != 0) {
                return null;
            }

            return GetElementValue(soapResponse, "NewDeviceID");
        }

        public static int ParseSetDNSMasqDeviceID(string soapResponse) {
            return ParseResponseCode(soapResponse);
        }

        public static int ParseSetParentalControlEnable(string soapResponse) {
            return ParseResponseCode(soapResponse);
        }

        public static int ParseDeleteMacAddress(string soapResponse) {
            return ParseResponseCode(soapResponse);
        }

        /// <summary>
        /// Uses the same rule as ParseGetDNSMasqDeviceID, but reads ModelName.
        /// </summary>
        public static string ParseGetModelName(string soapResponse) {
            string responseCodeStr = GetElementValue(soapResponse, "ResponseCode");
            if (responseCodeStr != null && int.Parse(responseCodeStr) != 0) {
                return null;
            }

            return GetElementValue(soapResponse, "ModelName");
        }

        /// <summary>
        /// Uses the same rule, and the value returned is the NewMACAddress element text.
        /// </summary>
        public static string ParseGetWan(string soapResponse) {
            string responseCodeStr = GetElementValue(soapResponse, "ResponseCode");
            if (responseCodeStr != null && int.Parse(responseCodeStr) != 0) {
                return null;
            }

            return GetElementValue(soapResponse, "NewMACAddress");
        }
    }
}
