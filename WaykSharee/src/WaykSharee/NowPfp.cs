using System;
using Daldevel.Wayk.Net;
using Daldevel.Wayk.Native;


namespace WaykSharee
{
    /// <summary>
    /// Wraps a pfp handle, such as the one returned by NowAuth.GetPfp.
    /// </summary>
    internal class NowPfp : NowObject
    {
        public NowPfp(IntPtr pfp)
            : base(pfp)
        {
        }

        /// <summary>
        /// The native string is copied into a managed string.
        /// </summary>
        public string GetQuestion()
        {
            return WaykMarshaller.GetUtf8String(NativeNow.NowPfp_GetQuestion(NowPointer));
        }

        public void RegisterCallback(String name, Delegate function)
        {
            using (NativeUtf8String ptr = new NativeUtf8String(name))
                NativeNow.NowPfp_RegisterCallback(NowPointer, ptr, WaykMarshaller.GetDelegateAddress(function),
                                                            NowPointer);
        }

        public void SetAnswer(string answer)
        {
            // Each string is marshalled as UTF-8 and its native buffer is released once the call
            // returns.
            using (NativeUtf8String ptr = new NativeUtf8String(answer))
                NativeNow.NowPfp_SetAnswer(NowPointer, ptr);
        }

        public void SetFriendlyName(string name)
        {
            using (NativeUtf8String ptr = new NativeUtf8String(name))
                NativeNow.NowPfp_SetFriendlyName(NowPointer, ptr);
        }

        public void SetFriendlyText(string text)
        {
            using (NativeUtf8String ptr = new NativeUtf8String(text))
                NativeNow.NowPfp_SetFriendlyText(NowPointer, ptr);
        }
    }
}
