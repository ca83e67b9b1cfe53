using System;
using Daldevel.Wayk.Native;
using Daldevel.Wayk.Net;

namespace WaykSharee
{
    /// <summary>
    /// Wraps an existing file-transfer channel handle. OpenChannel does nothing.
    /// </summary>
    internal class NowFileTransfer : NowObject
    {
        public NowFileTransfer(IntPtr channel)
            : base(channel)
        {
        }

        public int Cancel(IntPtr session)
        {
            return NativeNow.NowFileTransferChannel_Cancel(NowPointer, session);
        }

        public IntPtr GetSessionById(int id)
        {
            // The id is narrowed to ushort.
            return NativeNow.NowFileTransferChannel_GetSessionById(NowPointer, (ushort)id);
        }

        public void OpenChannel()
        {
        }

        /// <summary>
        /// Resume the transfer of a session
        /// </summary>
        /// <param name="session"></param>
        public int Resume(IntPtr session)
        {
            return NativeNow.NowFileTransferChannel_Resume(this.NowPointer, session);
        }

        /// <summary>
        /// Send a file to the target.
        /// </summary>
        /// <param name="session"></param>
        /// <param name="filename"></param>
        public int SendFile(ref IntPtr session, String filename)
        {
            using (var f_name = new NativeUtf8String(filename))
                return NativeNow.NowFileTransferChannel_Create(NowPointer, ref session, f_name);
        }

        /// <summary>
        /// Set the file transfer callback.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="function"></param>
        public void SetCallback(String name, Delegate function)
        {
            using (var fct_name = new NativeUtf8String(name))
                if (NativeNow.NowTie_SetCallback(NowPointer, fct_name, WaykMarshaller.GetDelegateAddress(function)) != 1)
                {
                    Console.Write("Error trying to set callback '" + name + "'");
                }
        }

        /// <summary>
        /// Start the file transfer channel.
        /// </summary>
        public int StartChannel()
        {
            return NativeNow.NowFileTransferChannel_Start(this.NowPointer);
        }

        /// <summary>
        /// Stop the file transfer channel.
        /// </summary>
        public void StopChannel()
        {
            NativeNow.NowFileTransferChannel_Stop(this.NowPointer);
        }

        public int Suspend(IntPtr session)
        {
            return NativeNow.NowFileTransferChannel_Suspend(this.NowPointer, session);
        }

        /// <summary>
        /// Reuses a session id, narrowed to ushort, for a new transfer of the file.
        /// </summary>
        public int Retry(ref IntPtr session, String filename, int sessionId)
        {
            using (NativeUtf8String ptr = new NativeUtf8String(filename))
                return NativeNow.NowFileTransferChannel_Retry(this.NowPointer, ref session, ptr, (ushort)sessionId);
        }
    }
}
