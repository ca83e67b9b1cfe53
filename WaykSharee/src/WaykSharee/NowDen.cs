using System;
using Daldevel.Wayk.Net;
using Daldevel.Wayk.Native;


namespace WaykSharee
{
    /// <summary>
    /// Obtained from a shared getter with a null argument, not created here.
    /// </summary>
    internal class NowDen : NowObject
    {
        public NowDen()
            : base(IntPtr.Zero)
        {
            NowPointer = NativeNow.NowDen_Get(IntPtr.Zero);
        }

        /// <summary>
        /// Settings changes such as SetUrl and SetEnabled are presumably meant to sit between
        /// EditEnter and EditLeave.
        /// </summary>
        public void EditEnter()
        {
            NativeNow.NowDen_EditEnter(NowPointer);
        }

        public int SetUrl(string url)
        {
            using (NativeUtf8String ptr = new NativeUtf8String(url))
                return NativeNow.NowDen_SetUrl(NowPointer, ptr);
        }

        public int SetEnabled(bool enabled)
        {
            return NativeNow.NowDen_SetEnabled(NowPointer, enabled);
        }

        public bool EditLeave()
        {
            // Returns the native result of committing the edit.
            return NativeNow.NowDen_EditLeave(NowPointer);
        }

        public void SetSettings(IntPtr settings)
        {
            NativeNow.NowDen_SetSettings(NowPointer, settings);
        }

        public void RegisterCallback(String name, Delegate function)
        {
            using (NativeUtf8String ptr = new NativeUtf8String(name))
                NativeNow.NowDen_RegisterCallback(NowPointer, ptr, WaykMarshaller.GetDelegateAddress(function), NowPointer);
        }

        public int SetOnDemand(bool onDemand)
        {
            return NativeNow.NowDen_SetOnDemand(NowPointer, onDemand);
        }
        public int Start()
        {
            return NativeNow.NowDen_Start(NowPointer);
        }

    }
}
