using System;
using System.Runtime.InteropServices;
using System.Threading;
using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net {
    /// <summary>
    /// The viewing side of a session, built from a settings context. Its handle is what NowAccess,
    /// NowInput, NowSurfaceManager and NowCapabilities are built from. The sharee's native callbacks
    /// (registered under the names of Tie's sharee callbacks) come back as its events, and the
    /// keyboard's output is sent to the target as keyboard events.
    /// </summary>
    public class NowSharee : NowObject {
        public delegate void GraphicsUpdateHandler(NowSharee sharee, NowGraphicsUpdateEventArgs graphics);
        public delegate bool AssociateInfoHandler(string msg, Int32 flags);
        public delegate void ChannelOpenHandler(NowSharee sharee, string name, NowChannel channel);
        public delegate void TerminatedHandler(bool passive, string text);

        public event GraphicsUpdateHandler OnGraphicsUpdate;
        public event AssociateInfoHandler OnAssociateInfo;
        public event ChannelOpenHandler ChannelOpen;
        public event TerminatedHandler OnTerminated;

        /// <summary>
        /// Channel names the engine opens, and the wrapper each gets. The names appear nowhere in the
        /// first commit: these are the ones the older wrappers of these channels were named after.
        /// </summary>
        public const string ChatChannelName = "NowChat";
        public const string FileTransferChannelName = "NowFileTransfer";
        public const string ExecChannelName = "NowExec";
        public const string ClipboardChannelName = "NowClipboard";

        public NowSharee(NowSettings settings) : base(NativeNow.NowSharee_New(settings)) {
            this.settings = settings;
            NativeNow.NowTransport_WSAStartup();
            RegisterCallback("OnUpdate", onUpdate);
            RegisterCallback("OnAssociateInfo", onAssociateInfo);
            RegisterCallback("OnChannelOpen", onChannelOpen);
            RegisterCallback("OnTerminated", onTerminated);
        }

        public NowKeyboard Keyboard {
            get {
                if (keyboard == null) {
                    keyboard = new NowKeyboard();
                    RegisterKeyboardCallback("OnOutput", onKeyboardOutput);
                }
                return keyboard;
            }
        }

        public NowCapabilities Capabilities => capabilities ?? (capabilities = new NowCapabilities(this));
        public NowAuth Auth => auth ?? (auth = new NowAuth(NativeNow.NowSharee_GetAuth(this)));
        public NowAccess Access => access ?? (access = new NowAccess(this));
        public NowInput Input => input ?? (input = new NowInput(this));
        public NowCodec Codec => codec ?? (codec = new NowCodec(NativeNow.NowSharee_GetCodec(this)));
        public NowSurfaceManager SurfaceManager => surfaceManager ?? (surfaceManager = new NowSurfaceManager(this));

        /// <summary>
        /// The relay the sharee was set up with.
        /// </summary>
        public NowDen Den { get; set; }

        public uint Status => NativeNow.NowSharee_GetStatus(this);
        public uint SurfaceWidth => NativeNow.NowSharee_GetSurfaceWidth(this);
        public uint SurfaceHeight => NativeNow.NowSharee_GetSurfaceHeight(this);

        /// <summary>
        /// Blocks until a session is established (true), the connection ends or fails (false), or
        /// the token is cancelled (false). An address target gets the settings' port; a relay target
        /// is an id and goes as is.
        /// </summary>
        public bool Connect(string hostname, bool useDen, CancellationToken token) {
            bool isAddress;
            using (var nativeHost = (NativeUtf8String)hostname) {
                if (NativeNow.NowProto_ParseId(nativeHost) < 0)
                    return false;
                isAddress = !useDen && NativeNow.NowTransport_IsAddress(nativeHost, 0);
            }

            string url = (isAddress && hostname.Length > 7) ? hostname + ":" + settings.TargetPort : hostname;
            IntPtr connectEvent = NativeNow.WinPR_CreateEvent(IntPtr.Zero, true, false, IntPtr.Zero);
            int result;
            using (var nativeUrl = (NativeUtf8String)url) {
                result = NativeNow.NowSharee_ConnectUrl(this, nativeUrl, 10000, connectEvent);
            }

            // Slot 0 holds connectEvent; the sharee writes its own handles after it.
            const int MAX_EVENTS = 64;
            var events = new IntPtr[MAX_EVENTS];
            IntPtr buffer = Marshal.AllocHGlobal(IntPtr.Size * MAX_EVENTS);
            try {
                while (result > 0 && !token.IsCancellationRequested) {
                    events[0] = connectEvent;
                    Marshal.Copy(events, 0, buffer, MAX_EVENTS);
                    uint count = 1 + NativeNow.NowSharee_GetEventHandles(this, buffer + IntPtr.Size);
                    Marshal.Copy(buffer, events, 0, MAX_EVENTS);

                    // Bounded waits, so a cancellation is seen within WaitSlice.
                    uint wait = NativeNow.NowTie_WaitForMultipleObjects(count, events, false, WaitSlice);
                    if (wait == WaitTimeout)
                        continue;
                    if (wait == 0xFFFFFFFF || wait == 0)
                        return false;

                    result = NativeNow.NowSharee_CheckEventHandles(this);
                    if (result <= 0)
                        return false;

                    var state = NativeNow.NowSharee_GetState(this);
                    if (state == NowState.NOW_STATE_ACTIVE)
                        return true;
                    if (state == NowState.NOW_STATE_FINAL)
                        return false;
                }
                return false;
            }
            finally {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// Starts the sharee's event loop, which raises the registered callbacks.
        /// </summary>
        public bool Start() {
            return NativeNow.NowSharee_Start(this) == 1;
        }

        /// <summary>
        /// Closes the session as the local user's disconnection.
        /// </summary>
        public void Close() {
            NativeNow.NowSharee_Close(this, NowStatus.NSTATUS_DISCONNECT_BY_LOCAL_USER);
        }

        public int SendMouseEvent(byte flags, int x, int y) {
            return NativeNow.NowSharee_SendMouseEvent(this, flags, x, y);
        }

        public int SendScrollEvent(byte flags, int x, int y) {
            return NativeNow.NowSharee_SendScrollEvent(this, flags, x, y);
        }

        public int SendActionEvent(NowInputActionFlags flags, NowInputAction code) {
            return NativeNow.NowSharee_SendActionEvent(this, flags, code);
        }

        public override void Dispose() {
            keyboard?.Free();
            base.Dispose();
            NativeNow.NowSharee_Free(this);
        }

        const uint WaitSlice = 250;
        const uint WaitTimeout = 0x102;

        /// <summary>
        /// The native sharee is built from the settings' handle, so they are kept as long as it; the
        /// port of address targets is read back from them.
        /// </summary>
        readonly NowSettings settings;

        NowKeyboard keyboard;
        NowCapabilities capabilities;
        NowAuth auth;
        NowAccess access;
        NowInput input;
        NowCodec codec;
        NowSurfaceManager surfaceManager;

        /// <summary>
        /// These fields keep the delegates reachable while native code holds their addresses.
        /// </summary>
        readonly fnShareeGraphicsUpdate onUpdate = OnUpdateCallback;
        readonly fnShareeOnAssociateInfo onAssociateInfo = OnAssociateInfoCallback;
        readonly fnShareeChannelOpen onChannelOpen = OnChannelOpenCallback;
        readonly fnShareeTerminated onTerminated = OnTerminatedCallback;
        readonly fnKeyboardOnOutput onKeyboardOutput = OnKeyboardOutput;

        void RegisterCallback(string name, Delegate function) {
            using (var nativeName = (NativeUtf8String)name) {
                NativeNow.NowSharee_RegisterCallback(this, nativeName, WaykMarshaller.GetDelegateAddress(function), this);
            }
        }

        /// <summary>
        /// The sharee is the keyboard callbacks' context, so their output goes to this session.
        /// </summary>
        void RegisterKeyboardCallback(string name, Delegate function) {
            using (var nativeName = (NativeUtf8String)name) {
                NativeNow.NowKeyboard_RegisterCallback(keyboard, nativeName, WaykMarshaller.GetDelegateAddress(function), this);
            }
        }

        /// <summary>
        /// Builds the typed wrapper for a channel the engine opened, by its name; null for others.
        /// </summary>
        internal static NowChannel CreateChannel(string name, IntPtr iface) {
            switch (name) {
                case ChatChannelName: return new NowChatChannel(iface);
                case FileTransferChannelName: return new NowFileTransferChannel(iface);
                case ExecChannelName: return new NowExecChannel(iface);
                case ClipboardChannelName: return new NowClipboardChannel(iface);
                default: return null;
            }
        }

        [MonoPInvokeCallback(typeof(fnShareeGraphicsUpdate))]
        static int OnUpdateCallback(IntPtr ctx, IntPtr graphics) {
            var sharee = (NowSharee)(NowObject)ctx;
            var msg = WaykMarshaller.PtrToStructure<NativeNowUpdateGraphicsMsg>(graphics);
            if (sharee == null || msg == null)
                return 0;
            sharee.OnGraphicsUpdate?.Invoke(sharee, new NowGraphicsUpdateEventArgs(msg.Value));
            return 1;
        }

        /// <summary>
        /// The message carries the target's session id and flags; an accepting handler (true) has the
        /// association requested for that session.
        /// </summary>
        [MonoPInvokeCallback(typeof(fnShareeOnAssociateInfo))]
        static int OnAssociateInfoCallback(IntPtr ctx, IntPtr sharee, IntPtr info) {
            var nowSharee = (NowSharee)(NowObject)ctx;
            var msg = WaykMarshaller.PtrToStructure<NowAssociateInfoMessage>(info);
            if (nowSharee == null || msg == null)
                return 0;
            if (nowSharee.OnAssociateInfo?.Invoke(msg.Value.sessionId.ToString(), msg.Value.flags) != true)
                return 0;
            return NativeNow.NowSharee_SendAssociateRequest(sharee, msg.Value.flags, msg.Value.sessionId);
        }

        [MonoPInvokeCallback(typeof(fnShareeChannelOpen))]
        static int OnChannelOpenCallback(IntPtr ctx, IntPtr name, UInt32 id, IntPtr iface) {
            var sharee = (NowSharee)(NowObject)ctx;
            var channelName = WaykMarshaller.GetUtf8String(name);
            var channel = CreateChannel(channelName, iface);
            if (sharee == null || channel == null)
                return 0;
            channel.Start();
            sharee.ChannelOpen?.Invoke(sharee, channelName, channel);
            return 1;
        }

        /// <summary>
        /// passive: the session did not end by the local user's disconnection.
        /// </summary>
        [MonoPInvokeCallback(typeof(fnShareeTerminated))]
        static int OnTerminatedCallback(IntPtr ctx, IntPtr sharee) {
            var nowSharee = (NowSharee)(NowObject)ctx;
            if (nowSharee == null)
                return 0;
            uint status = nowSharee.Status;
            nowSharee.OnTerminated?.Invoke(status != NowStatus.NSTATUS_DISCONNECT_BY_LOCAL_USER, new NowStatus(status).GetText());
            return 1;
        }

        /// <summary>
        /// The keyboard's output holds the flags in bits 16 to 23 and the code in the low 16 bits.
        /// </summary>
        [MonoPInvokeCallback(typeof(fnKeyboardOnOutput))]
        static int OnKeyboardOutput(IntPtr ctx, IntPtr keyboard, UInt32 output) {
            return NativeNow.NowSharee_SendKeyboardEvent(ctx, (byte)(output >> 16), (ushort)output);
        }
    }
}
