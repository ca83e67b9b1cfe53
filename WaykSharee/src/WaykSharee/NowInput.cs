using System;
using Daldevel.Wayk.Net;
using Daldevel.Wayk.Native;


namespace WaykSharee
{
    /// <summary>
    /// Wraps the input object owned by the sharee.
    /// </summary>
    internal class NowInput : NowObject
    {
        /// <summary>
        /// Input component, can be used to control mouse and keyboard of the remote target.
        /// </summary>
        /// <param name="sharee"></param>
        public NowInput(IntPtr sharee)
            : base(NativeNow.NowShared_GetInput(sharee))
        {
        }

        public void Free()
        {
            NativeNow.NowInput_Free(NowPointer);
        }
        /// <summary>
        /// Return if input is currently enabled
        /// </summary>
        public bool GetViewOnlyMode()
        {
            return NativeNow.NowInput_IsEnabled(NowPointer);
        }
        public void RegisterCallback(String name, Delegate function)
        {
            using (NativeUtf8String ptr = new NativeUtf8String(name))
                NativeNow.NowInput_RegisterCallback(NowPointer, ptr, WaykMarshaller.GetDelegateAddress(function), NowPointer);
        }

        /// <summary>
        /// Toggle the view only mode
        /// </summary>
        public void SetViewOnlyMode()
        {
            NativeNow.NowInput_ToggleViewOnlyMode(NowPointer);
        }

        /// <summary>
        /// Translate a key code to a virtual key code
        /// </summary>
        /// <param name="keycode"></param>
        /// <param name="flags"></param>
        public uint GetVirtualKeyCodeFromKeyCode(uint keycode, uint flags)
        {
            // Static translation that does not use this instance's handle.
            return NativeNow.NowTie_GetVirtualKeyCodeFromKeyCode(keycode, flags);
        }
    }
}
