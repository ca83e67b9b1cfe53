using System;
using Daldevel.Wayk.Net;
using Daldevel.Wayk.Native;


namespace WaykSharee
{
    internal class NowClipboard : NowObject
    {
        /// <summary>
        /// Takes an existing channel handle. This wrapper neither creates nor frees it.
        /// </summary>
        public NowClipboard(IntPtr channel)
            : base(channel)
        {

        }

        public void SetCallback(String name, Delegate function)
        {
            using (var fct_name = new NativeUtf8String(name))
                NativeNow.NowTie_SetCallback(NowPointer, fct_name, WaykMarshaller.GetDelegateAddress(function));
        }

        /// <summary>
        /// Start the clipboard channel.
        /// </summary>
        public void StartChannel()
        {
            NativeNow.NowClipboardChannel_Start(NowPointer);
        }

        /// <summary>
        /// Stop the clipboard channel.
        /// </summary>
        public void StopChannel()
        {
            NativeNow.NowClipboardChannel_Stop(NowPointer);
        }
    }
}
