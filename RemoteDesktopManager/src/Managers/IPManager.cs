/*
 * Orders host strings so that parseable IP addresses come before other names. Addresses are
 * compared by their raw bytes, and any other text is compared as a case-insensitive string.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class IPManager
    {
        public static int Compare(string x, string y)
        {
            var compareBothIP = IPAddress.TryParse(x, out var ipAddressX) & IPAddress.TryParse(y, out var ipAddressY);

            if (compareBothIP)
            {
                return CompareIPAddress(ipAddressX, ipAddressY);
            }
            else
            {
                return IPAddress.TryParse(x, out ipAddressX) ? -1
                    : IPAddress.TryParse(y, out ipAddressY) ? 1
                        : string.Compare(x, y, StringComparison.OrdinalIgnoreCase);
            }
        }

        public static int CompareIPAddress(IPAddress ipAddressX, IPAddress ipAddressY)
        {
            byte[] cmpA = ipAddressX.GetAddressBytes();
            byte[] cmpB = ipAddressY.GetAddressBytes();

            if (cmpA.Length != cmpB.Length)
            {
                return cmpA.Length.CompareTo(cmpB.Length);
            }

            for (int i = 0; i < cmpA.Length; i++)
            {
                int a = cmpA[i].CompareTo(cmpB[i]);
                if (a != 0)
                {
                    return a;
                }
            }

            return 0;
        }
    }
}
