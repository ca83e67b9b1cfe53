/*
 * Binds the file transfer channel and its sessions. A channel handle drives Start and Stop,
 * creates sessions with Create and Retry, and acts on single sessions with Cancel, Suspend and
 * Resume. Sessions can be found by UInt16 id or through GetSessions and GetSessionsCount, and
 * session handles expose their id, file name, file size and transferred size through the getters.
 * Progress and the request/response exchanges arrive through delegates attached by name with
 * SetCallback, and each of these receives the channel and the session.
 */
using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowFileTransfer
    {
        [DllImport("libDaldevelWayk", EntryPoint = "NowFileTransferChannel_Cancel", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Cancel(IntPtr channel, IntPtr session);

        [DllImport("libDaldevelWayk", EntryPoint = "GetFileTransferChannel", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetFileTransferChannel(IntPtr channel);

        [DllImport("libDaldevelWayk", EntryPoint = "NowFileTransferSessionContext_GetId", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt16 GetId(IntPtr session);

        /// <summary>
        /// Returns a raw pointer to native text, which the caller must convert to a managed string.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowFileTransferSessionContext_GetFileName", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetFileName(IntPtr session);

        /// <summary>
        /// The native function is named for file size, and its 64-bit result is exposed here as
        /// GetFileLength.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowFileTransferSessionContext_GetFileSize", CallingConvention = CallingConvention.Cdecl)]
        public static extern long GetFileLength(IntPtr session);

        [DllImport("libDaldevelWayk", EntryPoint = "NowFileTransfer_GetSession", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetSession(IntPtr sessionContext);

        [DllImport("libDaldevelWayk", EntryPoint = "NowFileTransferChannel_GetSessionById", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetSessionById(IntPtr channel, UInt16 id);

        [DllImport("libDaldevelWayk", EntryPoint = "NowFileTransfer_GetSessions", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetSessions(IntPtr channel);

        [DllImport("libDaldevelWayk", EntryPoint = "NowFileTransfer_GetSessionCounts", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetSessionsCount(IntPtr channel);

        /// <summary>
        /// The result is a 32-bit int, so it can hold at most 2147483647, while GetFileLength
        /// returns a 64-bit long.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowFileTransferSessionContext_GetTransferSize", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetTransferSize(IntPtr session);

        [DllImport("libDaldevelWayk", EntryPoint = "NowFileTransferChannel_Resume", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Resume(IntPtr channel, IntPtr session);

        /// <summary>
        /// Shares its native entry point with NativeNowClipboard.SetCallback; the delegate must
        /// stay referenced for as long as the channel can invoke it.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowTie_SetCallback", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetCallback(IntPtr channel, string name, System.Delegate function);

        [DllImport("libDaldevelWayk", EntryPoint = "NowFileTransferChannel_Start", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Start(IntPtr channel);

        [DllImport("libDaldevelWayk", EntryPoint = "NowFileTransferChannel_Stop", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Stop(IntPtr channel);

        [DllImport("libDaldevelWayk", EntryPoint = "NowFileTransferChannel_Suspend", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Suspend(IntPtr channel, IntPtr session);

        /// <summary>
        /// The channel goes in the parameter named NowPointer, session is passed by reference so
        /// the native call can write a handle back, and sessionId is a plain int rather than the
        /// UInt16 used by GetId and GetSessionById.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowFileTransferChannel_Retry", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Retry(IntPtr NowPointer, ref IntPtr session, string filename, int sessionId);

        /// <summary>
        /// Returns an IntPtr and also writes a session handle back through the session parameter,
        /// which is passed by reference.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowFileTransferChannel_Create", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Create(IntPtr channel, ref IntPtr session, string filename);

        /// <summary>
        /// The abort, request and response delegates all deliver their message as a raw pointer in
        /// the third argument.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 FileTransferAbortCallback(IntPtr channel, IntPtr session, IntPtr abort);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 FileTransferCancelReqCallback(IntPtr channel, IntPtr session, IntPtr req);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 FileTransferCancelRspCallback(IntPtr channel, IntPtr session, IntPtr rsp);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 FileTransferCreateReqCallback(IntPtr channel, IntPtr session, IntPtr req);

        /// <summary>
        /// The finish and update delegates carry only the channel and the session, with no message
        /// pointer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 FileTransferFinishCallback(IntPtr channel, IntPtr session);

        /// <summary>
        /// This is the only delegate here that returns a String instead of Int32, and its return
        /// value is marshaled back to native code as a string.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate String FileTransferGetOutputCallback(IntPtr channel);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 FileTransferResumeReqCallback(IntPtr channel, IntPtr session, IntPtr req);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 FileTransferResumeRspCallback(IntPtr channel, IntPtr session, IntPtr rsp);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 FileTransferRetryRspCallback(IntPtr channel, IntPtr session, IntPtr rsp);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 FileTransferSuspendReqCallback(IntPtr channel, IntPtr session, IntPtr req);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 FileTransferSuspendRspCallback(IntPtr channel, IntPtr session, IntPtr rsp);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 FileTransferUpdateCallback(IntPtr channel, IntPtr session);
    }
}
