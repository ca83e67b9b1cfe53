using System;
using Daldevel.Wayk.Net;
using Daldevel.Wayk.Native;


namespace WaykSharee
{
    internal class NowLicense : NowObject
    {
        public NowLicense()
            : base(IntPtr.Zero)
        {
            // Creates a native license object. Nothing here frees it.
            NowPointer = NativeNow.NowLicense_New();
        }

        public int Parse(string serial)
        {
            using (NativeUtf8String ptr = new NativeUtf8String(serial))
                return NativeNow.NowLicense_Parse(NowPointer, ptr);
        }
    }
}
