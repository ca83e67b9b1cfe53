/*
 * Thin P/Invoke bindings to the CoreFoundation framework. They read a CFNumber as a 32-bit int,
 * count a CFSet's members, copy those members out and release CF objects. Every member is static
 * and passes raw pointers straight to the system library.
 */
using Foundation;
using System.Runtime.InteropServices;
using System;

namespace Daldevel.RemoteConnections
{
    public class CoreFoundation
    {
        public static readonly int kCFNumberSInt32Type = 3;

        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFNumberGetValue")]
        private static extern byte CFNumberGetValueNative(IntPtr number, int type, out int val);

        /// <summary>
        /// Widens the native Boolean byte to int, so callers test the result against zero. It is
        /// nonzero when the number could be stored in the requested type without loss.
        /// </summary>
        public static int CFNumberGetValue(IntPtr number, int type, out int val)
        {
            return CFNumberGetValueNative(number, type, out val);
        }

        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation")]
        public static extern int CFRelease(IntPtr obj);

        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation")]
        public static extern int CFSetGetCount(IntPtr setRef);

        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation")]
        public static extern int CFSetGetValues(IntPtr setRef, IntPtr values);
    }
}
