using System;
using Daldevel.Wayk.Net;
using Daldevel.Wayk.Native;


namespace WaykSharee
{
    internal class NowChat : NowObject
    {
        public NowChat(IntPtr channel)
            : base(channel)
        {
        }

        public void SetCallback(String name, Delegate function)
        {
            using (var fct_name = new NativeUtf8String(name))
                if (NativeNow.NowTie_SetCallback(NowPointer, fct_name, WaykMarshaller.GetDelegateAddress(function)) != 1)
                {
                    Console.Write("Error trying to set callback '" + name + "'");
                }
        }

        /// <summary>
        /// The flags are truncated to a byte. The channel argument is used instead of this
        /// instance's handle.
        /// </summary>
        public void SendText(IntPtr channel, string message, uint flags)
        {
            using (NativeUtf8String ptr = new NativeUtf8String(message))
            {
                NativeNow.NowChat_SendText(channel, ptr, (byte)flags);
            }
        }

        public void SetFriendlyChatName(IntPtr channel, string friendlyName)
        {
            using (NativeUtf8String ptr = new NativeUtf8String(friendlyName))
                NativeNow.NowChat_SetFriendlyName(channel, ptr);
        }

        public string GetRemoteFriendlyName(IntPtr channel)
        {
            return WaykMarshaller.GetUtf8String(NativeNow.NowChat_GetRemoteFriendlyName(channel));
        }
    }
}
