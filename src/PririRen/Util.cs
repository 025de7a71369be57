using System;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace PririRen
{
    class Util
    {
        /// <summary>
        /// Opens the URL in the default browser. Mono's shell execute does not hand a URL on to the
        /// desktop's opener, so on Unix xdg-open is started by name.
        /// </summary>
        public static void LaunchBrowser(string url)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                Process.Start("xdg-open", url);
                return;
            }
            Process.Start(url);
        }

        /// <summary>
        /// Returns this computer's MAC address, as six hex pairs joined by colons, on the
        /// interface that reaches the address; null when no interface with a MAC address does.
        /// </summary>
        public static string GetMacAddressForIpAddress(IPAddress address)
        {
            IPAddress localAddress;
            try
            {
                // Connecting a datagram socket only picks the route; nothing is sent.
                using (Socket socket = new Socket(address.AddressFamily, SocketType.Dgram, ProtocolType.Udp))
                {
                    socket.Connect(address, 9);
                    localAddress = ((IPEndPoint)socket.LocalEndPoint).Address;
                }
            }
            catch (SocketException)
            {
                return null;
            }

            foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                foreach (UnicastIPAddressInformation unicast in networkInterface.GetIPProperties().UnicastAddresses)
                {
                    if (!unicast.Address.Equals(localAddress)) continue;
                    byte[] mac = networkInterface.GetPhysicalAddress().GetAddressBytes();
                    // The loopback interface has no MAC address, or one of zeros.
                    if (Array.TrueForAll(mac, b => b == 0)) return null;
                    return BitConverter.ToString(mac).Replace('-', ':');
                }
            }
            return null;
        }
    }
}
