/*
 * Gets the user-agent string through a 256-byte unmanaged buffer that native code fills. A
 * negative native result gives null. Otherwise the text is copied out, and the buffer is freed on
 * both paths.
 */
using System;
using System.Runtime.InteropServices;
using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net
{
    public class NowUserAgent
    {
        private const int USER_AGENT_SIZE = 256;

        public static string Get()
        {
            IntPtr userAgentPtr = Marshal.AllocHGlobal(USER_AGENT_SIZE);
            
            if (NativeNow.NowUserAgent_Get(userAgentPtr, USER_AGENT_SIZE) < 0)
            {
                Marshal.FreeHGlobal(userAgentPtr);
                return null;
            }

            string userAgent = WaykMarshaller.GetUtf8String(userAgentPtr);
            Marshal.FreeHGlobal(userAgentPtr);
            
            return userAgent;
        }
    }
}
