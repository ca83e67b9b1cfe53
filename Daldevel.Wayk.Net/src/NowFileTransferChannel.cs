/*
 * Wraps a native file-transfer channel and turns its native callbacks into managed events on the
 * channel object. Start registers thirteen static callback delegates by name and then starts the
 * native channel; Stop does the reverse. Each callback converts the native channel pointer back
 * into its wrapper, finds or creates a session wrapper, and raises the matching event. The
 * response callbacks only acknowledge and raise nothing. Sessions come from TryCreate, TryRetry,
 * SendFile or GetSessionByID, and Resume, Cancel and Suspend act on them through the channel.
 */
using System;

using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net
{
    public class NowFileTransferChannel : NowChannel
    {
        /// <summary>
        /// Raised for an incoming create request, with the file size taken from the request
        /// message.
        /// </summary>
        public delegate void NowFileTransferCreateHandler(NowFileTransferChannel sender, NowFileTransferSession session, UInt64 fileSize);

        public event NowFileTransferEventHandler OnCancel;
        public event NowFileTransferEventHandler OnUpdate;
        public event NowFileTransferEventHandler OnFinish;
        public event NowFileTransferEventHandler OnAbort;
        public event NowFileTransferEventHandler OnResume;
        public event NowFileTransferEventHandler OnRetry;
        public event NowFileTransferEventHandler OnSuspend;
        public event NowFileTransferCreateHandler Create;

        public delegate void NowFileTransferEventHandler(NowFileTransferChannel sender, NowFileTransferSession session);

        /// <summary>
        /// These delegates stay in instance fields so they remain reachable while native code holds
        /// their addresses; a delegate that is collected would leave native code calling freed
        /// memory.
        /// </summary>
        private readonly fnFileTransferOnUpdate fileTransferOnUpdate = FileTransferOnUpdate;
        private readonly fnFileTransferOnFinish fileTransferOnFinish = FileTransferOnFinish;
        private readonly fnFileTransferOnAbort fileTransferOnAbort = FileTransferOnAbort;
        private readonly fnFileTransferOnCancelReq fileTransferOnCancelReq = FileTransferOnCancelReq;
        private readonly fnFileTransferOnCancelRsp fileTransferOnCancelRsp = FileTransferOnCancelRsp;
        private readonly fnFileTransferOnResumeReq fileTransferOnResumeReq = FileTransferOnResumeReq;
        private readonly fnFileTransferOnResumeRsp fileTransferOnResumeRsp = FileTransferOnResumeRsp;
        private readonly fnFileTransferOnRetryReq fileTransferOnRetryReq = FileTransferOnRetryReq;
        private readonly fnFileTransferOnRetryRsp fileTransferOnRetryRsp = FileTransferOnRetryRsp;
        private readonly fnFileTransferOnSuspendReq fileTransferOnSuspendReq = FileTransferOnSuspendReq;
        private readonly fnFileTransferOnSuspendRsp fileTransferOnSuspendRsp = FileTransferOnSuspendRsp;
        private readonly fnFileTransferOnCreateRsp fileTransferOnCreateRsp = FileTransferOnCreateRsp;
        private readonly fnFileTransferOnCreateReq fileTransferOnCreateReq = FileTransferOnCreateReq;

        public NowFileTransferChannel(IntPtr context) : base(context)
        {
        }

        /// <summary>
        /// Registers a delegate under a native callback name. It reports success only when the
        /// native call returns exactly 1.
        /// </summary>
        private bool SetCallback(string name, Delegate @delegate)
        {
            using (NativeUtf8String utf8name = (NativeUtf8String)name)
            {
                return NativeNow.NowTie_SetCallback(this, (IntPtr)utf8name, WaykMarshaller.GetDelegateAddress(@delegate)) == 1;
            }
        }

        /// <summary>
        /// Unregisters by passing a null delegate under the same name.
        /// </summary>
        private bool RemoveCallback(string name)
        {
            return SetCallback(name, null);
        }

        /// <summary>
        /// The boolean results are ignored, so a name the native side rejects is skipped silently.
        /// </summary>
        private void SetCallbacks()
        {
            SetCallback("OnUpdate", fileTransferOnUpdate);
            SetCallback("OnFinish", fileTransferOnFinish);
            SetCallback("OnCancelRsp", fileTransferOnCancelRsp);
            SetCallback("OnCancelReq", fileTransferOnCancelReq);
            SetCallback("OnAbort", fileTransferOnAbort);
            SetCallback("OnResumeRsp", fileTransferOnResumeRsp);
            SetCallback("OnResumeReq", fileTransferOnResumeReq);
            SetCallback("OnRetryRsp", fileTransferOnRetryRsp);
            SetCallback("OnRetryReq", fileTransferOnRetryReq);
            SetCallback("OnSuspendRsp", fileTransferOnSuspendRsp);
            SetCallback("OnSuspendReq", fileTransferOnSuspendReq);
            SetCallback("OnCreateRsp", fileTransferOnCreateRsp);
            SetCallback("OnCreateReq", fileTransferOnCreateReq);
        }

        private void RemoveCallbacks()
        {
            RemoveCallback("OnUpdate");
            RemoveCallback("OnFinish");
            RemoveCallback("OnCancelRsp");
            RemoveCallback("OnCancelReq");
            RemoveCallback("OnAbort");
            RemoveCallback("OnResumeRsp");
            RemoveCallback("OnResumeReq");
            RemoveCallback("OnRetryRsp");
            RemoveCallback("OnRetryReq");
            RemoveCallback("OnSuspendRsp");
            RemoveCallback("OnSuspendReq");
            RemoveCallback("OnCreateRsp");
            RemoveCallback("OnCreateReq");
        }

        /// <summary>
        /// Callbacks are registered before the native start, and Stop removes them only after the
        /// native stop. This keeps handlers in place for the whole time the channel runs.
        /// </summary>
        public override void Start()
        {
            SetCallbacks();
            NativeNow.NowFileTransferChannel_Start(this);
        }

        public override void Stop()
        {
            NativeNow.NowFileTransferChannel_Stop(this);
            RemoveCallbacks();
        }

        public void Resume(NowFileTransferSession session)
        {
            NativeNow.NowFileTransferChannel_Resume(this, session);
        }

        public void Cancel(NowFileTransferSession session)
        {
            NativeNow.NowFileTransferChannel_Cancel(this, session);
        }

        public void Suspend(NowFileTransferSession session)
        {
            NativeNow.NowFileTransferChannel_Suspend(this, session);
        }

        public NowFileTransferSession GetSessionByID(ushort id)
        {
            var ctx = NativeNow.NowFileTransferChannel_GetSessionById(this, id);
            // If the native pointer maps to no existing wrapper, a new session wrapper is built
            // around it, so the caller always receives an object.
            return (NowFileTransferSession)(NowObject)ctx ?? new NowFileTransferSession(ctx);
        }

        /// <summary>
        /// Succeeds only when native create returns 1; otherwise the out session is null. The
        /// filename is converted to a temporary UTF-8 buffer that is disposed when the block ends.
        /// </summary>
        public bool TryCreate(string filename, out NowFileTransferSession session)
        {
            using (NativeUtf8String utf8filename = (NativeUtf8String)filename)
            {
                if (NativeNow.NowFileTransferChannel_Create(this, out IntPtr ctx, (IntPtr)utf8filename) != 1)
                {
                    session = null;
                    return false;
                }

                session = new NowFileTransferSession(ctx);
                return true;
            }
        }

        /// <summary>
        /// Same pattern as TryCreate, but it also passes the ID of the session being retried to the
        /// native call.
        /// </summary>
        public bool TryRetry(string filename, ushort sessionID, out NowFileTransferSession session)
        {
            using (NativeUtf8String utf8filename = (NativeUtf8String)filename)
            {
                if (NativeNow.NowFileTransferChannel_Retry(this, out IntPtr ctx, (IntPtr)utf8filename, sessionID) != 1)
                {
                    session = null;
                    return false;
                }

                session = new NowFileTransferSession(ctx);
                return true;
            }
        }

        /// <summary>
        /// Unlike TryCreate, returns the raw native session pointer instead of a wrapper, and gives
        /// the caller no success flag.
        /// </summary>
        public IntPtr SendFile(string filename)
        {
            var ctx = IntPtr.Zero;
            using (NativeUtf8String utf8filename = (NativeUtf8String)filename)
            {
                NativeNow.NowFileTransferChannel_Create(this, out ctx, (IntPtr)utf8filename);
            }

            return ctx;
        }

        /// <summary>
        /// Native callbacks are static. The channel instance is recovered from the ctx pointer
        /// through the NowObject conversion, and every handler reports 1 to the native caller.
        /// </summary>
        [MonoPInvokeCallback(typeof(fnFileTransferOnUpdate))]
        private static int FileTransferOnUpdate(IntPtr ctx, IntPtr session)
        {
            var transferChannel = (NowFileTransferChannel)(NowObject)ctx;
            var transferSession = (NowFileTransferSession)(NowObject)session ?? new NowFileTransferSession(session);

            transferChannel.OnUpdate?.Invoke(transferChannel, transferSession);
            return 1;
        }

        [MonoPInvokeCallback(typeof(fnFileTransferOnFinish))]
        private static int FileTransferOnFinish(IntPtr ctx, IntPtr session)
        {
            var transferChannel = (NowFileTransferChannel)(NowObject)ctx;
            var transferSession = (NowFileTransferSession)(NowObject)session ?? new NowFileTransferSession(session);

            transferChannel.OnFinish?.Invoke(transferChannel, transferSession);
            return 1;
        }

        /// <summary>
        /// Cancel, resume, suspend, retry and create responses are acknowledged with 1 and raise no
        /// event.
        /// </summary>
        [MonoPInvokeCallback(typeof(fnFileTransferOnCancelRsp))]
        private static int FileTransferOnCancelRsp(IntPtr ctx, IntPtr session, IntPtr rsp)
        {
            return 1;
        }

        /// <summary>
        /// A cancel request from the native side is surfaced as the OnCancel event.
        /// </summary>
        [MonoPInvokeCallback(typeof(fnFileTransferOnCancelReq))]
        private static int FileTransferOnCancelReq(IntPtr ctx, IntPtr session, IntPtr req)
        {
            var transferChannel = (NowFileTransferChannel)(NowObject)ctx;
            var transferSession = (NowFileTransferSession)(NowObject)session ?? new NowFileTransferSession(session);

            transferChannel.OnCancel?.Invoke(transferChannel, transferSession);
            return 1;
        }

        [MonoPInvokeCallback(typeof(fnFileTransferOnAbort))]
        private static int FileTransferOnAbort(IntPtr channel, IntPtr session, IntPtr req)
        {
            var transferChannel = (NowFileTransferChannel)(NowObject)channel;
            var transferSession = (NowFileTransferSession)(NowObject)session ?? new NowFileTransferSession(session);

            transferChannel.OnAbort?.Invoke(transferChannel, transferSession);
            return 1;
        }

        [MonoPInvokeCallback(typeof(fnFileTransferOnResumeRsp))]
        private static int FileTransferOnResumeRsp(IntPtr channel, IntPtr session, IntPtr rsp)
        {
            return 1;
        }

        [MonoPInvokeCallback(typeof(fnFileTransferOnResumeReq))]
        private static int FileTransferOnResumeReq(IntPtr channel, IntPtr session, IntPtr req)
        {
            var transferChannel = (NowFileTransferChannel)(NowObject)channel;
            var transferSession = (NowFileTransferSession)(NowObject)session ?? new NowFileTransferSession(session);

            transferChannel.OnResume?.Invoke(transferChannel, transferSession);
            return 1;
        }

        [MonoPInvokeCallback(typeof(fnFileTransferOnSuspendRsp))]
        private static int FileTransferOnSuspendRsp(IntPtr channel, IntPtr session, IntPtr req)
        {
            return 1;
        }

        [MonoPInvokeCallback(typeof(fnFileTransferOnSuspendReq))]
        private static int FileTransferOnSuspendReq(IntPtr channel, IntPtr session, IntPtr req)
        {
            var transferChannel = (NowFileTransferChannel)(NowObject)channel;
            var transferSession = (NowFileTransferSession)(NowObject)session ?? new NowFileTransferSession(session);

            transferChannel.OnSuspend?.Invoke(transferChannel, transferSession);
            return 1;
        }

        [MonoPInvokeCallback(typeof(fnFileTransferOnRetryRsp))]
        private static int FileTransferOnRetryRsp(IntPtr channel, IntPtr session, IntPtr req)
        {
            return 1;
        }

        [MonoPInvokeCallback(typeof(fnFileTransferOnRetryReq))]
        private static int FileTransferOnRetryReq(IntPtr channel, IntPtr session, IntPtr req)
        {
            var transferChannel = (NowFileTransferChannel)(NowObject)channel;
            var transferSession = (NowFileTransferSession)(NowObject)session ?? new NowFileTransferSession(session);

            transferChannel.OnRetry?.Invoke(transferChannel, transferSession);
            return 1;
        }

        [MonoPInvokeCallback(typeof(fnFileTransferOnCreateRsp))]
        private static int FileTransferOnCreateRsp(IntPtr channel, IntPtr session, IntPtr req)
        {
            return 1;
        }

        [MonoPInvokeCallback(typeof(fnFileTransferOnCreateReq))]
        private static int FileTransferOnCreateReq(IntPtr channel, IntPtr session, IntPtr req)
        {
            var transferChannel = (NowFileTransferChannel)(NowObject)channel;
            var transferSession = (NowFileTransferSession)(NowObject)session ?? new NowFileTransferSession(session);

            // Reads the create request structure at req to get the announced file size before
            // raising Create.
            var message = WaykMarshaller.PtrToStructure<NowFileTransferCreateReqMessage>(req);
            var fileSize = message.Value.fileSize;

            transferChannel.Create?.Invoke(transferChannel, transferSession, fileSize);
            return 1;
        }
    }
}
