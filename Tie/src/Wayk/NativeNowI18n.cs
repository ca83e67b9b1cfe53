/*
 * Binds translation support. Get returns the i18n handle, Init and SetLanguage configure it and
 * return int statuses, and NowT returns a native pointer for a given string.
 */
using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowI18n
    {
        [DllImport("libDaldevelWayk", EntryPoint = "NowI18n_Get", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Get(bool init);

        [DllImport("libDaldevelWayk", EntryPoint = "NowI18n_Init", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Init(IntPtr i18n);

        /// <summary>
        /// The result is a raw pointer, so turning it back into a managed string is left to the
        /// caller.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowT", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr NowT(string value);

        [DllImport("libDaldevelWayk", EntryPoint = "NowI18n_SetLanguage", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetLanguage(IntPtr i18n, string language);
    }
}
