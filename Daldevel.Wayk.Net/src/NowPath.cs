/*
 * Combines two environment strings in native code into a 512-byte unmanaged buffer, then copies
 * the UTF-8 result into a managed string.
 */
using System;
using System.Runtime.InteropServices;
using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net
{
    public class NowPath
    {
        public static string CombineEnv(string env1, string env2)
        {
            using (var env1Utf8 = (NativeUtf8String)env1)
                using (var env2Utf8 = (NativeUtf8String)env2)
            {
                IntPtr resultEnvPtr = Marshal.AllocHGlobal(512);
                NativeNow.NowPath_CombineEnv(resultEnvPtr, 512, env1Utf8, env2Utf8);
                var resultEnv = WaykMarshaller.GetUtf8String(resultEnvPtr);
                // Freed only after the result is copied out.
                Marshal.FreeHGlobal(resultEnvPtr);

                return resultEnv;
            }
        }
    }
}
