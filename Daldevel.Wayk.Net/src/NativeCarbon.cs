/*
 * Binds the macOS Carbon GetKeys call, which fills the caller's byte array with the current
 * keyboard state.
 */
using System.Runtime.InteropServices;

namespace Daldevel.Wayk.Net
{
    internal static class NativeCarbon
    {
        /// <summary>
        /// An absolute framework path, so this binding can only load on macOS.
        /// </summary>
        const string LibName = "/System/Library/Frameworks/Carbon.framework/Versions/Current/Carbon";

        [DllImport(LibName, EntryPoint = "GetKeys")]
        public static extern void GetKeys(byte[] keyMap);
    }
}
