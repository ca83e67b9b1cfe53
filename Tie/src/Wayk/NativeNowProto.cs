/*
 * Binds URL and identifier parsing. NowUrlProtocol_Parse builds a handle from a URL through ref
 * dst, the getters read the target id, password and invitation from that handle, and
 * NowUrlProtocol_Free releases it. ParseId turns a hostname into an int without using the URL
 * handle.
 */
using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowProto
    {
        [DllImport("libDaldevelWayk", EntryPoint = "NowProto_ParseId", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ParseId(string hostname);

        /// <summary>
        /// dst is passed by reference so the parser can store the handle it creates there, and the
        /// bool result is its status.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowUrlProtocol_Parse", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool NowUrlProtocol_Parse(string url, ref IntPtr dst);

        /// <summary>
        /// Declared to return String, so the marshaler converts the native text into a managed
        /// string, unlike the IntPtr getters elsewhere.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowUrlProtocol_GetTargetId", CallingConvention = CallingConvention.Cdecl)]
        public static extern String NowUrlProtocol_GetTargetId(IntPtr dst);

        [DllImport("libDaldevelWayk", EntryPoint = "NowUrlProtocol_GetPassword", CallingConvention = CallingConvention.Cdecl)]
        public static extern String NowUrlProtocol_GetPassword(IntPtr dst);

        [DllImport("libDaldevelWayk", EntryPoint = "NowUrlProtocol_GetInvitation", CallingConvention = CallingConvention.Cdecl)]
        public static extern String NowUrlProtocol_GetInvitation(IntPtr dst);

        [DllImport("libDaldevelWayk", EntryPoint = "NowUrlProtocol_Free", CallingConvention = CallingConvention.Cdecl)]
        public static extern void NowUrlProtocol_Free(IntPtr dst);
    }
}
