using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Daldevel.Wayk.Net
{
    using Native;

    /// <summary>
    /// Raises managed events for remote exec sessions. Callbacks are wired in Start and removed in
    /// Stop.
    /// </summary>
    public class NowExecChannel : NowChannel
    {
        public NowExecChannel(IntPtr context) : base(context)
        {
        }

        public event SessionCreatedHandler SessionCreated;
        public event SessionOutputHandler SessionOutput;
        public event SessionResultHandler SessionResult;
        public event SessionAbortedHandler SessionAborted;
        public event SessionCancelledHandler SessionCancelled;

        public delegate void SessionCreatedHandler(IntPtr session, string command);
        public delegate void SessionOutputHandler(IntPtr session, byte[] output, uint length, bool eof);
        public delegate void SessionResultHandler(IntPtr session, uint status);
        public delegate void SessionAbortedHandler(IntPtr session, uint status);
        public delegate void SessionCancelledHandler(IntPtr session, uint status);

        /// <summary>
        /// Instance fields keep these delegates reachable while their addresses are registered with
        /// native code.
        /// </summary>
        readonly fnExecOnAbort onAbort = NowExecOnAbort;
        readonly fnExecOnCancel onCancel = NowExecOnCancel;
        readonly fnExecOnResult onResult = NowExecOnResult;
        readonly fnExecOnOutput onOutput = NowExecOnOutput;

        public override void Start()
        {
            SetCallback("OnAbort", onAbort);
            SetCallback("OnCancel", onCancel);
            SetCallback("OnResult", onResult);
            SetCallback("OnOutput", onOutput);
        }

        /// <summary>
        /// The native channel is stopped before the callbacks are cleared, so events can still fire
        /// during the stop.
        /// </summary>
        public override void Stop()
        {
            NativeNow.NowExecChannel_Stop(this);
            RemoveCallback("OnAbort");
            RemoveCallback("OnCancel");
            RemoveCallback("OnResult");
            RemoveCallback("OnOutput");
        }

        public uint GetServerExecStyles()
        {
            return NativeNow.NowExecChannel_GetServerExecStyles(this);
        }

        bool SetCallback(string name, Delegate @delegate)
        {
            using (NativeUtf8String nativeName = (NativeUtf8String)name)
            {
                return NativeNow.NowTie_SetRemoteExecCallback(
                    this, nativeName, WaykMarshaller.GetDelegateAddress(@delegate)) == 1;
            }
        }

        bool RemoveCallback(string name)
        {
            // Clearing a callback means passing a null delegate's address.
            return SetCallback(name, null);
        }

        public static UInt16 GetSessionId(IntPtr session)
        {
            var exec = WaykMarshaller.PtrToStructure<NowExecSession>(session);
            return exec.Value.GetId(session);
        }

        public bool Cancel(IntPtr session)
        {
            return NativeNow.NowExecChannel_Cancel(this, session) == 1;
        }

        /// <summary>
        /// Returns true only when the native call returns 1. SessionCreated is raised synchronously
        /// before returning.
        /// </summary>
        public bool Execute(ExecStyle execStyle, uint execFlags, string command, string parameters, string directory, bool outputToDisk, string outputPath)
        {
            int result = -1;
            IntPtr handle = IntPtr.Zero;
            NowExecSessionParameters exec = new NowExecSessionParameters();

            exec.execStyle = (uint)execStyle;
            exec.execFlags = execFlags;

            if (!string.IsNullOrEmpty(parameters))
            {
                // Parameters, directory and output path are each capped at 511 UTF-8 bytes inside
                // 512-byte arrays, leaving at least one zero byte as terminator.
                var valueBytes = GetBytes(parameters, 511, Encoding.UTF8);
                exec.parameters = new byte[512];
                valueBytes.CopyTo(exec.parameters, 0);
            }

            if (!string.IsNullOrEmpty(directory))
            {
                var valueBytes = GetBytes(directory, 511, Encoding.UTF8);
                exec.directory = new byte[512];
                valueBytes.CopyTo(exec.directory, 0);
            }

            // outputToDisk is set only when an output path is also given.
            if (outputToDisk && !string.IsNullOrEmpty(outputPath))
            {
                var valueBytes = GetBytes(outputPath, 511, Encoding.UTF8);
                exec.outputPath = new byte[512];
                valueBytes.CopyTo(exec.outputPath, 0);
                exec.outputToDisk = true;
            }

            using (NativeUtf8String nativeCommand = (NativeUtf8String)command)
            {
                // The command pointer is valid only inside this using block, so the execute call
                // must stay inside it.
                exec.command = (IntPtr)nativeCommand;

                // This buffer is never freed in this method.
                var execBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(exec));
                Marshal.StructureToPtr(exec, execBuffer, false);
                result = NativeNow.NowExecChannel_Execute(this, ref handle, execBuffer, this);
            }

            if (result != 1)
            {
                return false;
            }

            SessionCreated?.Invoke(handle, command);
            return true;
        }

        /// <summary>
        /// Trims whole characters from the end until the UTF-8 byte count fits. For example,
        /// "héllo" with a limit of 5 is 6 bytes, so it becomes "héll" (5 bytes).
        /// </summary>
        byte[] GetBytes(string text, int maxLength, Encoding encoding)
        {
            // adjust length of maxSize using trim function, each API have different limit
            int valueLength = Math.Min(text.Length, maxLength);
            for (int usedSize = encoding.GetByteCount(text.Substring(0, valueLength));
            valueLength >= 0 && usedSize > maxLength;
            usedSize -= encoding.GetByteCount(text.Substring(valueLength - 1, 1)), valueLength--)
                ;

            return encoding.GetBytes(text.Substring(0, valueLength));
        }

        [MonoPInvokeCallback(typeof(fnExecOnAbort))]
        static unsafe int NowExecOnAbort(IntPtr exec, IntPtr session, uint status, IntPtr param)
        {
            // The native exec pointer is converted back to the owning channel through NowObject's
            // conversion.
            NowExecChannel channel = ((NowExecChannel)(NowObject)exec);
            channel.SessionAborted?.Invoke(session, status);
            return 1;
        }

        [MonoPInvokeCallback(typeof(fnExecOnAbort))]
        static unsafe int NowExecOnCancel(IntPtr exec, IntPtr session, uint status, IntPtr param)
        {
            NowExecChannel channel = ((NowExecChannel)(NowObject)exec);
            channel.SessionCancelled?.Invoke(session, status);
            return 1;
        }

        [MonoPInvokeCallback(typeof(fnExecOnResult))]
        static unsafe int NowExecOnResult(IntPtr exec, IntPtr session, uint status, IntPtr param)
        {
            NowExecChannel channel = ((NowExecChannel)(NowObject)exec);
            channel.SessionResult?.Invoke(session, status);
            return 1;
        }

        [MonoPInvokeCallback(typeof(fnExecOnOutput))]
        static unsafe int NowExecOnOutput(IntPtr exec, IntPtr session, IntPtr output, uint length, bool eof, IntPtr param)
        {
            NowExecChannel channel = ((NowExecChannel)(NowObject)exec);
            // The output is copied because the native buffer is valid only during the callback.
            // For length 0, handlers get an empty array.
            var outputbytes = new byte[(int)length];
            if (length > 0)
            {
                Marshal.Copy(output, outputbytes, 0, (int)length);
            }
            channel.SessionOutput?.Invoke(session, outputbytes, length, eof);
            return 1;
        }
    }
}
