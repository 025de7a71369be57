using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;

namespace PririRen
{
    /// <summary>
    /// SOAP client of the router's parental controls. Each call posts one envelope to
    /// AppData.ROUTER_AUTH_URL and reads the reply through SoapResponseParser. A router that cannot
    /// be reached gives no reply, which the parser reads as -1 (null for a device ID).
    /// </summary>
    class RouterControl
    {
        private const string SERVICE = "urn:PririRen:service:ParentalControl:1";

        /// <summary>
        /// Logs each request and reply.
        /// </summary>
        public bool Debug;

        /// <summary>
        /// Returns 0 when the router accepts the user name and password, 401 when it refuses them.
        /// </summary>
        public int Authenticate(string userName, string password)
        {
            string reply = Call("Authenticate", "NewUsername", userName, "NewPassword", password);
            return SoapResponseParser.ParseAuthenticate(reply);
        }

        public int ConfigurationStarted()
        {
            return SoapResponseParser.ParseConfigurationStarted(Call("ConfigurationStarted"));
        }

        public int ConfigurationFinished()
        {
            return SoapResponseParser.ParseConfigurationFinished(Call("ConfigurationFinished"));
        }

        /// <summary>
        /// Returns 1 when parental controls are on.
        /// </summary>
        public int GetParentalControlEnableStatus()
        {
            return SoapResponseParser.ParseGetEnableStatus(Call("GetEnableStatus"));
        }

        public int SetParentalControlEnable(bool enable)
        {
            string reply = Call("EnableParentalControl", "NewEnable", enable ? "1" : "0");
            return SoapResponseParser.ParseSetParentalControlEnable(reply);
        }

        /// <summary>
        /// Takes a MAC address, or "default" for the router's own device ID; null when it has none.
        /// </summary>
        public string GetDNSMasqDeviceID(string macAddress)
        {
            string reply = Call("GetDNSMasqDeviceID", "NewMACAddress", macAddress);
            return SoapResponseParser.ParseGetDNSMasqDeviceID(reply);
        }

        public int SetDNSMasqDeviceID(string macAddress, string deviceId)
        {
            string reply = Call("SetDNSMasqDeviceID", "NewMACAddress", macAddress, "NewDeviceID", deviceId);
            return SoapResponseParser.ParseSetDNSMasqDeviceID(reply);
        }

        public int DeleteMACAddress(string macAddress)
        {
            string reply = Call("DeleteMACAddress", "NewMACAddress", macAddress);
            return SoapResponseParser.ParseDeleteMacAddress(reply);
        }

        /// <summary>
        /// The router name must resolve to exactly one address. HostNotFound means there is no
        /// router; any other socket error means no network. Hands out this computer's MAC address on
        /// the way to the router.
        /// </summary>
        public RouterErrors DetectMacAddress(out string macAddress)
        {
            macAddress = null;
            IPAddress[] serverAddresses;
            try
            {
                serverAddresses = Dns.GetHostAddresses(AppData.ROUTER_LOGIN);
            }
            catch (SocketException e)
            {
                if (SocketError.HostNotFound == e.SocketErrorCode)
                {
                    return RouterErrors.NoRouter;
                }
                return RouterErrors.NoNetwork;
            }

            if (serverAddresses.Length != 1)
            {
                return RouterErrors.NoRouter;
            }
            macAddress = Util.GetMacAddressForIpAddress(serverAddresses[0]);
            if (macAddress == null)
            {
                return RouterErrors.NoRouter;
            }
            return RouterErrors.NoError;
        }

        /// <summary>
        /// Posts the action with its arguments, given as name and value pairs, and returns the reply,
        /// or null when the router cannot be reached. Each argument stands on a line of its own, so
        /// the Logger can mask the password.
        /// </summary>
        private string Call(string action, params string[] arguments)
        {
            StringBuilder envelope = new StringBuilder();
            envelope.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n");
            envelope.Append("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>\n");
            envelope.AppendFormat("<m:{0} xmlns:m=\"{1}\">\n", action, SERVICE);
            for (int i = 0; i < arguments.Length; i += 2)
            {
                envelope.AppendFormat("<{0}>{1}</{0}>\n", arguments[i], SecurityElement.Escape(arguments[i + 1]));
            }
            envelope.AppendFormat("</m:{0}>\n</soap:Body></soap:Envelope>", action);
            if (Debug) GlobalLogger.Log("Router request: " + envelope);

            string reply = null;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(AppData.ROUTER_AUTH_URL);
                request.Method = "POST";
                request.ContentType = "text/xml; charset=utf-8";
                request.Headers.Add("SOAPAction", SERVICE + "#" + action);
                byte[] body = Encoding.UTF8.GetBytes(envelope.ToString());
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    reply = reader.ReadToEnd();
                }
            }
            catch (WebException e)
            {
                if (Debug) GlobalLogger.Log(e);
            }
            if (Debug) GlobalLogger.Log("Router reply: " + reply);
            return reply;
        }
    }
}
