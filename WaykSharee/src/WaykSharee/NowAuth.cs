using System;
using Daldevel.Wayk.Net;
using Daldevel.Wayk.Native;


namespace WaykSharee
{
    /// <summary>
    /// Wraps the auth object taken from a sharee handle. Free releases it through the native API.
    /// </summary>
    internal class NowAuth : NowObject
    {
        public NowAuth(IntPtr sharee)
            : base(NativeNow.NowSharee_GetAuth(sharee))
        {

        }
        public void Free()
        {
            NativeNow.NowAuth_Free(NowPointer);
        }

        public IntPtr GetPfp()
        {
            return NativeNow.NowAuth_GetPfp(NowPointer);
        }

        public void Init()
        {
            NativeNow.NowAuth_Init(NowPointer);
        }

        public bool IsSupported(int type)
        {
            // The type is truncated to a byte before the enum cast, so only the low 8 bits matter.
            return NativeNow.NowAuth_IsSupported(NowPointer, (NowAuthType)(byte)type);
        }

        public void RegisterCallback(string name, Delegate function)
        {
            using (NativeUtf8String ptr = new NativeUtf8String(name))
                NativeNow.NowAuth_RegisterCallback(NowPointer, ptr, WaykMarshaller.GetDelegateAddress(function), NowPointer);
        }

        /// <summary>
        /// The password is marshalled as UTF-8 and its native buffer is released after the call.
        /// </summary>
        public void SetPassword(string password)
        {
            using (NativeUtf8String ptr = new NativeUtf8String(password))
                NativeNow.NowAuth_SetPassword(NowPointer, ptr);
        }

        public void SetType(int type)
        {
            NativeNow.NowAuth_SetType(NowPointer, (NowAuthType)(Byte)type);
        }

        public void SetUsername(string username)
        {
            using (NativeUtf8String ptr = new NativeUtf8String(username))
                NativeNow.NowAuth_SetUsername(NowPointer, ptr);
        }
    }
}
