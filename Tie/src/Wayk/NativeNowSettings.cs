/*
 * Binds the settings object. New creates it from command-line style arguments, LoadFile reads a
 * file into it, and the getters and setters read and change the target hostname, port, username,
 * password and quality mode.
 */
using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowSettings
    {
        /// <summary>
        /// Returns a raw pointer, while the username and password getters return managed strings
        /// marshaled from native text.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowSettings_GetTargetHostname", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetTargetHostname(IntPtr settings);

        [DllImport("libDaldevelWayk", EntryPoint = "NowSettings_GetTargetPassword", CallingConvention = CallingConvention.Cdecl)]
        public static extern String GetTargetPassword(IntPtr settings);

        [DllImport("libDaldevelWayk", EntryPoint = "NowSettings_GetTargetPort", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetTargetPort(IntPtr settings);

        /// <summary>
        /// Wraps the single argv string in a one-element array and passes argc unchanged; for
        /// example, New(1, "host") sends argc 1 and an array holding "host" to NowSettings_New.
        /// </summary>
        public static IntPtr New(int argc, string argv)
        {
            return NewNative(argc, new string[] { argv });
        }

        /// <summary>
        /// The string array is marshaled as an array of native string pointers that exist only for
        /// the duration of the call.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowSettings_New", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr NewNative(int argc, string[] argv);

        [DllImport("libDaldevelWayk", EntryPoint = "NowSettings_GetTargetUsername", CallingConvention = CallingConvention.Cdecl)]
        public static extern String GetTargetUsername(IntPtr settings);

        [DllImport("libDaldevelWayk", EntryPoint = "NowSettings_SetQualityMode", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetQualityMode(IntPtr settings, int mode);

        /// <summary>
        /// Exposed as SetTargetHost even though the native entry point is
        /// NowSettings_SetTargetHostname.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowSettings_SetTargetHostname", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetTargetHost(IntPtr settings, string host);

        [DllImport("libDaldevelWayk", EntryPoint = "NowSettings_LoadFile", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LoadFile(IntPtr settings, string filename);
    }
}
