/*
 * Static pass-throughs to native socket start-up and clean-up, each returning the native int
 * result as is.
 */
using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net
{
    /// <summary>
    /// Wayk nowtransport.h
    /// </summary>
    public class NowTransport
    {
        public static int WSAStartup()
        {
            return NativeNow.NowTransport_WSAStartup();
        }

        public static int WSACleanup()
        {
            return NativeNow.NowTransport_WSACleanup();
        }
    }
}
