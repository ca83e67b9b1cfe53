using System;
using Daldevel.Wayk.Net;
using Daldevel.Wayk.Native;


namespace WaykSharee
{
    /// <summary>
    /// Parse a wayk url and retreive all the needed information.
    /// </summary>
    internal class NowProto : NowObject
    {
        public NowProto()
            : base(IntPtr.Zero)
        {
        }

        /// <summary>
        /// On success dst receives a native parse result, which the getters read and which must be
        /// released with Free.
        /// </summary>
        public bool Parse(string url, ref IntPtr dst)
        {
            using (NativeUtf8String ptr = new NativeUtf8String(url))
                return NativeNow.NowUrlProtocol_Parse(ptr, ref dst);
        }

        public string GetTargetId(IntPtr dst)
        {
            // All getters copy strings out of dst, so they must be called before Free.
            return WaykMarshaller.GetUtf8String(NativeNow.NowUrlProtocol_GetTargetId(dst));
        }

        public string GetPassword(IntPtr dst)
        {
            return WaykMarshaller.GetUtf8String(NativeNow.NowUrlProtocol_GetPassword(dst));
        }

        public string GetInvitation(IntPtr dst)
        {
            return WaykMarshaller.GetUtf8String(NativeNow.NowUrlProtocol_GetInvitation(dst));
        }

        public void Free(IntPtr dst)
        {
            NativeNow.NowUrlProtocol_Free(dst);
        }
    }
}
