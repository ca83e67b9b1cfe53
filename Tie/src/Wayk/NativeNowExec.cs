/*
 * Binds the remote execution channel. The launch functions each take the channel, a session handle
 * by reference and an opaque param, and return an int status. Outcomes come back through the
 * abort, result and output delegates, which are attached by name with SetCallback and receive the
 * channel, the session and a param pointer. Cancel acts on one session and Stop on the whole
 * channel.
 */
using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowExec
    {
        /// <summary>
        /// session is passed by reference so the native call can write the new session handle into
        /// the caller's variable, and that same variable can later be handed to Cancel.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowExecChannel_Applescript", CallingConvention = CallingConvention.Cdecl)]
        public static extern int AppleScript(IntPtr channel, ref IntPtr session, string content, IntPtr param);

        [DllImport("libDaldevelWayk", EntryPoint = "NowExecChannel_Batch", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Batch(IntPtr channel, ref IntPtr session, string content, IntPtr param);

        [DllImport("libDaldevelWayk", EntryPoint = "NowExecChannel_Cancel", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Cancel(IntPtr channel, ref IntPtr session);

        [DllImport("libDaldevelWayk", EntryPoint = "NowExecChannel_Cmd", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Cmd(IntPtr channel, ref IntPtr session, string command, IntPtr param);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 OnExecAbortCallback(IntPtr execChannel, IntPtr session, Int32 status, IntPtr param);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 OnExecResultCallback(IntPtr execChannel, IntPtr session, Int32 status, IntPtr param);

        /// <summary>
        /// output is a raw pointer whose byte count is given in length, so the handler must copy
        /// the bytes itself; eof comes with each call as a flag.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 OnOutputCallback(IntPtr execChannel, IntPtr session, IntPtr output, UInt32 length, bool eof, IntPtr param);

        [DllImport("libDaldevelWayk", EntryPoint = "NowExecChannel_PowerShell", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PowerShell(IntPtr channel, ref IntPtr session, string content, IntPtr param);

        [DllImport("libDaldevelWayk", EntryPoint = "NowExecChannel_Run", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Run(IntPtr channel, ref IntPtr session, string command, IntPtr param);

        /// <summary>
        /// Uses its own NowTie_SetRemoteExecCallback entry point rather than the NowTie_SetCallback
        /// used by the clipboard and file transfer bindings.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowTie_SetRemoteExecCallback", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetCallback(IntPtr channel, string name, System.Delegate function);

        /// <summary>
        /// Unlike the other launch functions, this one takes a second string, shell, in addition to
        /// the content.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowExecChannel_Shell", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Shell(IntPtr channel, ref IntPtr session, string content, string shell, IntPtr param);

        /// <summary>
        /// parameters is a raw pointer, so any native structure it points to must be built by the
        /// caller and kept alive until the call returns.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowExecChannel_Execute", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Execute(IntPtr channel,ref IntPtr session, IntPtr parameters, IntPtr param);

        [DllImport("libDaldevelWayk", EntryPoint = "NowExecChannel_Process", CallingConvention = CallingConvention.Cdecl)]
        public static extern int StartProcess(IntPtr channel, ref IntPtr session, string filename, string parameters, string directory, IntPtr param);

        [DllImport("libDaldevelWayk", EntryPoint = "NowExecChannel_Stop", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Stop(IntPtr channel);
    }
}
