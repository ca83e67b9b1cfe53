using System;
using Daldevel.Wayk.Net;
using Daldevel.Wayk.Native;


namespace WaykSharee
{
    internal class NowKeyboard : NowObject
    {
        /// <summary>
        /// Creates its own native keyboard, which must be released with Free.
        /// </summary>
        public NowKeyboard()
            : base(NativeNow.NowKeyboard_New())
        {

        }

        /// <summary>
        /// Send a keyboard input message to the target machine.
        /// </summary>
        /// <param name="flags"></param>
        /// <param name="code"></param>
        public int Input(byte flags, UInt16 code)
        {
            // The flags go in bits 16 to 23 and the code in the low 16 bits. For example, flags
            // 0x01 and code 0x001E combine to 0x0001001E.
            int combined = (flags << 16) | (code);
            return NativeNow.NowKeyboard_Input(NowPointer, (UInt32)combined);
        }

        /// <summary>
        /// Set Keyboard event callback
        /// </summary>
        /// <param name="name"></param>
        /// <param name="function"></param>
        public void RegisterCallback(String name, Delegate function)
        {
            using (NativeUtf8String ptr = new NativeUtf8String(name))
                NativeNow.NowKeyboard_RegisterCallback(NowPointer, ptr, WaykMarshaller.GetDelegateAddress(function), NowPointer);
        }


        public void Free()
        {
            NativeNow.NowKeyboard_Free(NowPointer);
        }
    }
}
