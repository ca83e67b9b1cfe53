using System;
using Daldevel.Wayk.Net;
using Daldevel.Wayk.Native;


namespace Daldevel.Wayk.Net
{
    public class NowKeyboard : NowObject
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
            return NativeNow.NowKeyboard_Input(Context, (UInt32)combined);
        }

        /// <summary>
        /// Sends an input already combined as flags in bits 16 to 23 and the code in the low 16 bits.
        /// </summary>
        public int Input(UInt32 input)
        {
            return NativeNow.NowKeyboard_Input(Context, input);
        }

        /// <summary>
        /// Translate a key code to a virtual key code
        /// </summary>
        public uint GetVirtualKeyCodeFromKeyCode(uint keyCode, uint flags)
        {
            return NativeNow.NowTie_GetVirtualKeyCodeFromKeyCode(keyCode, flags);
        }

        /// <summary>
        /// Set Keyboard event callback
        /// </summary>
        /// <param name="name"></param>
        /// <param name="function"></param>
        public void RegisterCallback(String name, Delegate function)
        {
            using (NativeUtf8String ptr = new NativeUtf8String(name))
                NativeNow.NowKeyboard_RegisterCallback(Context, ptr, WaykMarshaller.GetDelegateAddress(function), Context);
        }


        public void Free()
        {
            NativeNow.NowKeyboard_Free(Context);
        }
    }
}
