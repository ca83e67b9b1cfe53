/*
 * Hosts a remote desktop session whose protocol work runs in a separate helper process. The
 * constructor creates an RDPProcess, attaches its status handler and launches it. After that,
 * almost every setting, input call and callback property passes straight through to the process's
 * RDPProxy (calls into the helper) or RDMProxy (callbacks out of it). SetSettings copies an
 * RDPSettings object onto those pass-throughs in one pass. A zero status from Connect maps a
 * shared frame buffer keyed by the process ID and sized from Width and Height, and resize
 * callbacks are intercepted so that buffer is remapped before the caller hears of it. The
 * connected, disconnecting and launched flags decide whether a helper exit is reported, and Close
 * or Dispose release both the helper and the buffer.
 */
namespace Daldevel.RemoteConnections
{
    using System;
    using Daldevel.FreeRDP.Wrapper;
    using Daldevel.Rdp;
    using Daldevel.Rdp.Native;

    /// <summary>
    /// Session that runs FreeRDP in a separate helper process; settings and input go to the helper
    /// through RDPProxy, and the helper's callbacks come back through RDMProxy.
    /// </summary>
    public class SandboxedRDPSession : IRDPSession
    {
        /// <summary>
        /// Set only after a successful Connect; Connected also requires the helper link to be up,
        /// so a dead helper reads as disconnected even while this stays true.
        /// </summary>
        private bool connected;
        /// <summary>
        /// Marks a user-requested disconnect so a later helper exit is not reported as an
        /// unexpected termination.
        /// </summary>
        private bool disconnecting;
        /// <summary>
        /// Result of launching the helper and seeing it connect back; every proxy-backed member
        /// assumes this is true, because RDPProxy stays null otherwise.
        /// </summary>
        private bool launched;
        /// <summary>
        /// Created once in Initialize and never replaced, so every member reaches the helper
        /// through this one instance. Members that dereference it have no null check and rely on
        /// the constructor having finished.
        /// </summary>
        private RDPProcess process;

        /// <summary>
        /// The helper is launched from the constructor, so building a session can block for up to
        /// the launch wait time.
        /// </summary>
        public SandboxedRDPSession(string overridePath)
        {
            // A failed launch does not throw: the result is only recorded in Launched, so callers
            // should check Launched before touching the proxy-backed members.
            this.Initialize(overridePath);
        }

        /// <summary>
        /// This and the other settings properties below read and write the value held by the helper
        /// through RDPProxy. Nothing is stored on this side, so a getter returns whatever the
        /// helper currently reports.
        /// </summary>
        public string AlternateShell
        {
            get
            {
                return this.process.RDPProxy.AlternateShell;
            }
            set
            {
                this.process.RDPProxy.AlternateShell = value;
            }
        }

        /// <summary>
        /// No range check is made here; the int reaches the helper exactly as given.
        /// </summary>
        public int CodecLevel
        {
            get
            {
                return this.process.RDPProxy.CodecLevel;
            }
            set
            {
                this.process.RDPProxy.CodecLevel = value;
            }
        }

        public int ColorDepth
        {
            get
            {
                return this.process.RDPProxy.ColorDepth;
            }
            set
            {
                this.process.RDPProxy.ColorDepth = value;
            }
        }

        /// <summary>
        /// Both flags must hold: a successful Connect and a helper process that is still running.
        /// </summary>
        public bool Connected
        {
            get
            {
                // The local flag is tested first, so before the first successful Connect the proxy
                // is not queried at all.
                return this.connected && this.process.RDPProxy.Connected;
            }
        }

        public bool ConsoleMode
        {
            get
            {
                return this.process.RDPProxy.ConsoleMode;
            }
            set
            {
                this.process.RDPProxy.ConsoleMode = value;
            }
        }

        /// <summary>
        /// The scale factors are only passed to the helper through these setters; SendMonitorLayout
        /// below sends nothing, so there is no other path for them.
        /// </summary>
        public int DesktopScaleFactor
        {
            get
            {
                return this.process.RDPProxy.DesktopScaleFactor;
            }
            set
            {
                this.process.RDPProxy.DesktopScaleFactor = value;
            }
        }

        public int DeviceScaleFactor
        {
            get
            {
                return this.process.RDPProxy.DeviceScaleFactor;
            }
            set
            {
                this.process.RDPProxy.DeviceScaleFactor = value;
            }
        }

        public string Domain
        {
            get
            {
                return this.process.RDPProxy.Domain;
            }
            set
            {
                this.process.RDPProxy.Domain = value;
            }
        }

        public bool GatewayBypassLocal
        {
            get
            {
                return this.process.RDPProxy.GatewayBypassLocal;
            }
            set
            {
                this.process.RDPProxy.GatewayBypassLocal = value;
            }
        }

        public string GatewayDomain
        {
            get
            {
                return this.process.RDPProxy.GatewayDomain;
            }
            set
            {
                this.process.RDPProxy.GatewayDomain = value;
            }
        }

        public string GatewayHostname
        {
            get
            {
                return this.process.RDPProxy.GatewayHostname;
            }
            set
            {
                this.process.RDPProxy.GatewayHostname = value;
            }
        }

        public bool GatewayHttpTransport
        {
            get
            {
                return this.process.RDPProxy.GatewayHttpTransport;
            }
            set
            {
                this.process.RDPProxy.GatewayHttpTransport = value;
            }
        }

        /// <summary>
        /// Like Password, the getter asks the helper for the value instead of keeping a copy here.
        /// </summary>
        public string GatewayPassword
        {
            get
            {
                return this.process.RDPProxy.GatewayPassword;
            }
            set
            {
                this.process.RDPProxy.GatewayPassword = value;
            }
        }

        /// <summary>
        /// Unsigned like Port; SetSettings copies it across without conversion.
        /// </summary>
        public uint GatewayPort
        {
            get
            {
                return this.process.RDPProxy.GatewayPort;
            }
            set
            {
                this.process.RDPProxy.GatewayPort = value;
            }
        }

        public bool GatewayRPCTransport
        {
            get
            {
                return this.process.RDPProxy.GatewayRPCTransport;
            }
            set
            {
                this.process.RDPProxy.GatewayRPCTransport = value;
            }
        }

        public string GatewayUsername
        {
            get
            {
                return this.process.RDPProxy.GatewayUsername;
            }
            set
            {
                this.process.RDPProxy.GatewayUsername = value;
            }
        }

        /// <summary>
        /// Height and Width also size the shared frame buffer. Connect and
        /// OnDesktopSizeChangedProxy read them back through these getters and multiply Width by
        /// Height by 4 bytes.
        /// </summary>
        public int Height
        {
            get
            {
                return this.process.RDPProxy.Height;
            }
            set
            {
                this.process.RDPProxy.Height = value;
            }
        }

        public string Host
        {
            get
            {
                return this.process.RDPProxy.Host;
            }
            set
            {
                this.process.RDPProxy.Host = value;
            }
        }

        public bool IsJumpHost
        {
            get
            {
                return this.process.RDPProxy.IsJumpHost;
            }
            set
            {
                this.process.RDPProxy.IsJumpHost = value;
            }
        }

        /// <summary>
        /// Held as an int here; SetSettings casts the settings value to int before storing it.
        /// </summary>
        public int KeyboardLayout
        {
            get
            {
                return this.process.RDPProxy.KeyboardLayout;
            }
            set
            {
                this.process.RDPProxy.KeyboardLayout = value;
            }
        }

        /// <summary>
        /// Reads only the local flag set in Initialize, so it can be queried even when the helper
        /// never started.
        /// </summary>
        public bool Launched
        {
            get
            {
                return this.launched;
            }
        }

        public string LogFileName
        {
            get
            {
                return this.process.RDPProxy.LogFileName;
            }
            set
            {
                this.process.RDPProxy.LogFileName = value;
            }
        }

        public string LogFilePath
        {
            get
            {
                return this.process.RDPProxy.LogFilePath;
            }
            set
            {
                this.process.RDPProxy.LogFilePath = value;
            }
        }

        /// <summary>
        /// Read-only view of the screen pixels the helper writes into shared memory; it is created
        /// on connect and replaced on every desktop resize.
        /// </summary>
        public IMemoryBuffer MemoryBuffer { get; private set; }

        public bool UseNLA
        {
            get
            {
                return this.process.RDPProxy.UseNLA;
            }
            set
            {
                this.process.RDPProxy.UseNLA = value;
            }
        }

        public bool UseTLS
        {
            get
            {
                return this.process.RDPProxy.UseTLS;
            }
            set
            {
                this.process.RDPProxy.UseTLS = value;
            }
        }

        /// <summary>
        /// The callback properties keep the delegate in an RDMProxy slot. The getter returns what
        /// RDMProxy holds, and replacing a handler is a plain overwrite of that slot.
        /// </summary>
        public OnAuthentication OnAuthentication
        {
            get
            {
                return this.process.RDMProxy.AuthenticateCallback;
            }
            set
            {
                this.process.RDMProxy.AuthenticateCallback = value;
            }
        }

        /// <summary>
        /// This is separate from OnUnexpectedTermination: this delegate lives in RDMProxy, while
        /// helper exits are reported locally from ConnectionStatusChanged.
        /// </summary>
        public OnConnectionLost OnConnectionLost
        {
            get
            {
                return this.process.RDMProxy.ConnectionLostCallback;
            }
            set
            {
                this.process.RDMProxy.ConnectionLostCallback = value;
            }
        }

        public OnJumpMessageReceived OnJumpMessageReceived
        {
            get
            {
                return this.process.RDMProxy.JumpMessageReceivedCallback;
            }
            set
            {
                this.process.RDMProxy.JumpMessageReceivedCallback = value;
            }
        }

        /// <summary>
        /// Raised from ConnectionStatusChanged when the helper exits without Disconnect having been
        /// called; it is not forwarded to the helper.
        /// </summary>
        public UnexpectedTerminationHandler OnUnexpectedTermination { get; set; }

        public OnDisconnectionCompleted OnDisconnectionCompleted
        {
            get
            {
                return this.process.RDMProxy.DisconnectionCompletedCallback;
            }
            set
            {
                this.process.RDMProxy.DisconnectionCompletedCallback = value;
            }
        }

        public OnError OnError
        {
            get
            {
                return this.process.RDMProxy.ErrorCallback;
            }
            set
            {
                this.process.RDMProxy.ErrorCallback = value;
            }
        }

        /// <summary>
        /// Uses the same delegate type as OnAuthentication but a separate RDMProxy slot, so gateway
        /// and host credentials can be answered by different handlers.
        /// </summary>
        public OnAuthentication OnGatewayAuthentication
        {
            get
            {
                return this.process.RDMProxy.GatewayAuthenticateCallback;
            }
            set
            {
                this.process.RDMProxy.GatewayAuthenticateCallback = value;
            }
        }

        public OnRegionUpdated OnRegionUpdated
        {
            get
            {
                return this.process.RDMProxy.RegionUpdatedCallback;
            }
            set
            {
                this.process.RDMProxy.RegionUpdatedCallback = value;
            }
        }

        public OnServerClipboard OnServerClipboard
        {
            get
            {
                return this.process.RDMProxy.ClipboardUpdatedCallback;
            }
            set
            {
                this.process.RDMProxy.ClipboardUpdatedCallback = value;
            }
        }

        public OnVerifyCertificate OnVerifyCertificate
        {
            get
            {
                return this.process.RDMProxy.VerifyCertificateCallback;
            }
            set
            {
                this.process.RDMProxy.VerifyCertificateCallback = value;
            }
        }

        public OnVerifyX509Certificate OnVerifyX509Certificate
        {
            get
            {
                return this.process.RDMProxy.VerifyX509CertificateCallback;
            }
            set
            {
                this.process.RDMProxy.VerifyX509CertificateCallback = value;
            }
        }

        public string Password
        {
            get
            {
                return this.process.RDPProxy.Password;
            }
            set
            {
                this.process.RDPProxy.Password = value;
            }
        }

        public uint Port
        {
            get
            {
                return this.process.RDPProxy.Port;
            }
            set
            {
                this.process.RDPProxy.Port = value;
            }
        }

        public string PreConnectionBlob
        {
            get
            {
                return this.process.RDPProxy.PreConnectionBlob;
            }
            set
            {
                this.process.RDPProxy.PreConnectionBlob = value;
            }
        }

        public bool RedirectAllDrives
        {
            get
            {
                return this.process.RDPProxy.RedirectAllDrives;
            }
            set
            {
                this.process.RDPProxy.RedirectAllDrives = value;
            }
        }

        public bool RedirectClipboard
        {
            get
            {
                return this.process.RDPProxy.RedirectClipboard;
            }
            set
            {
                this.process.RDPProxy.RedirectClipboard = value;
            }
        }

        public bool RedirectHomeDrive
        {
            get
            {
                return this.process.RDPProxy.RedirectHomeDrive;
            }
            set
            {
                this.process.RDPProxy.RedirectHomeDrive = value;
            }
        }

        /// <summary>
        /// Unlike the other redirect options this is an int, and SetSettings copies it unchanged.
        /// </summary>
        public int RedirectAudio
        {
            get
            {
                return this.process.RDPProxy.RedirectAudio;
            }
            set
            {
                this.process.RDPProxy.RedirectAudio = value;
            }
        }

        public bool RedirectCapture
        {
            get
            {
                return this.process.RDPProxy.RedirectCapture;
            }
            set
            {
                this.process.RDPProxy.RedirectCapture = value;
            }
        }

        public bool RedirectPrinters
        {
            get
            {
                return this.process.RDPProxy.RedirectPrinters;
            }
            set
            {
                this.process.RDPProxy.RedirectPrinters = value;
            }
        }

        public bool RedirectSmartcards
        {
            get
            {
                return this.process.RDPProxy.RedirectSmartcards;
            }
            set
            {
                this.process.RDPProxy.RedirectSmartcards = value;
            }
        }

        public bool RestrictedAdminMode
        {
            get
            {
                return this.process.RDPProxy.RestrictedAdminMode;
            }
            set
            {
                this.process.RDPProxy.RestrictedAdminMode = value;
            }
        }

        public string ShellWorkingDirectory
        {
            get
            {
                return this.process.RDPProxy.ShellWorkingDirectory;
            }
            set
            {
                this.process.RDPProxy.ShellWorkingDirectory = value;
            }
        }

        public bool SmartSizing
        {
            get
            {
                return this.process.RDPProxy.SmartSizing;
            }
            set
            {
                this.process.RDPProxy.SmartSizing = value;
            }
        }

        public string Username
        {
            get
            {
                return this.process.RDPProxy.Username;
            }
            set
            {
                this.process.RDPProxy.Username = value;
            }
        }

        public int Width
        {
            get
            {
                return this.process.RDPProxy.Width;
            }
            set
            {
                this.process.RDPProxy.Width = value;
            }
        }

        /// <summary>
        /// Each of the four cursor callbacks has its own RDMProxy slot; setting one leaves the
        /// others as they were.
        /// </summary>
        public OnNewCursor OnNewCursor
        {
            get
            {
                return this.process.RDMProxy.NewCursorCallback;
            }
            set
            {
                this.process.RDMProxy.NewCursorCallback = value;
            }
        }

        public OnFreeCursor OnFreeCursor
        {
            get
            {
                return this.process.RDMProxy.FreeCursorCallback;
            }
            set
            {
                this.process.RDMProxy.FreeCursorCallback = value;
            }
        }

        public OnSetCursor OnSetCursor
        {
            get
            {
                return this.process.RDMProxy.SetCursorCallback;
            }
            set
            {
                this.process.RDMProxy.SetCursorCallback = value;
            }
        }

        public OnDefaultCursor OnDefaultCursor
        {
            get
            {
                return this.process.RDMProxy.DefaultCursorCallback;
            }
            set
            {
                this.process.RDMProxy.DefaultCursorCallback = value;
            }
        }

        public string LoadBalanceInfo
        {
            get
            {
                return this.process.RDPProxy.LoadBalanceInfo;
            }
            set
            {
                this.process.RDPProxy.LoadBalanceInfo = value;
            }
        }

        /// <summary>
        /// These six switches are filled from the single PerformanceFlags bit field in SetSettings.
        /// Setting them one by one here writes the same helper values without a bit field.
        /// </summary>
        public bool DisableWallpaper
        {
            get
            {
                return this.process.RDPProxy.DisableWallpaper;
            }
            set
            {
                this.process.RDPProxy.DisableWallpaper = value;
            }
        }

        public bool AllowFontSmoothing
        {
            get
            {
                return this.process.RDPProxy.AllowFontSmoothing;
            }
            set
            {
                this.process.RDPProxy.AllowFontSmoothing = value;
            }
        }

        public bool AllowDesktopComposition
        {
            get
            {
                return this.process.RDPProxy.AllowDesktopComposition;
            }
            set
            {
                this.process.RDPProxy.AllowDesktopComposition = value;
            }
        }

        public bool BitmapCacheEnabled
        {
            get
            {
                return this.process.RDPProxy.BitmapCacheEnabled;
            }
            set
            {
                this.process.RDPProxy.BitmapCacheEnabled = value;
            }
        }

        public bool DisableFullWindowDrag
        {
            get
            {
                return this.process.RDPProxy.DisableFullWindowDrag;
            }
            set
            {
                this.process.RDPProxy.DisableFullWindowDrag = value;
            }
        }

        public bool DisableMenuAnims
        {
            get
            {
                return this.process.RDPProxy.DisableMenuAnims;
            }
            set
            {
                this.process.RDPProxy.DisableMenuAnims = value;
            }
        }

        public bool DisableThemes
        {
            get
            {
                return this.process.RDPProxy.DisableThemes;
            }
            set
            {
                this.process.RDPProxy.DisableThemes = value;
            }
        }

        /// <summary>
        /// Caller's resize handler, kept here because the helper is given OnDesktopSizeChangedProxy
        /// instead, so the buffer can be remapped first.
        /// </summary>
        private OnDesktopSizeChanged localDesktopSizeChangedCallback;

        /// <summary>
        /// The getter returns the local field, not what RDMProxy holds, because after any set the
        /// RDMProxy slot holds OnDesktopSizeChangedProxy.
        /// </summary>
        public OnDesktopSizeChanged OnDesktopSizeChanged
        {
            get
            {
                return localDesktopSizeChangedCallback;
            }
            set
            {
                this.localDesktopSizeChangedCallback = value;
                // The helper always calls the proxy, never the caller's delegate directly, even
                // when the value being set is null.
                this.process.RDMProxy.DesktopSizeChangedCallback = OnDesktopSizeChangedProxy;
            }
        }

        /// <summary>
        /// Forwarded at once. Nothing here records drives or filters duplicates, so a name given
        /// twice reaches the helper twice.
        /// </summary>
        public void AddRedirectedDrive(string name, string path)
        {
            this.process.RDPProxy.AddRedirectedDrive(name, path);
        }

        /// <summary>
        /// Does nothing when the helper is no longer running. Shutdown closes the callback server
        /// first, so no callbacks arrive while Stop ends the process.
        /// </summary>
        public void Close()
        {
            // process.Connected is the link to the helper, not the RDP session. If the helper has
            // already exited, Shutdown and Stop are skipped, but the buffer below is still
            // released.
            if (this.process != null && this.process.Connected)
            {
                this.process.Shutdown();
                this.process.Stop();
            }

            if (this.MemoryBuffer != null)
            {
                this.MemoryBuffer.Dispose();
                // Clearing the reference makes a second Close skip the buffer, so both Dispose and
                // Close can be called. GetBuffer returns null from here on.
                this.MemoryBuffer = null;
            }
        }

        /// <summary>
        /// Returns the helper's status code; zero means success, and only then is the frame buffer
        /// mapped.
        /// </summary>
        public int Connect()
        {
            // The status comes back from the helper as the return value. The helper connects with
            // whatever settings were already written through the proxy properties.
            int status = this.process.RDPProxy.Connect();
            // Kept for GetConnectionError, which turns a non-zero value into an RdpError; a later
            // successful Connect sets it back to zero.
            this.connectStatus = status;

            if (status == 0)
            {
                // The buffer holds 4 bytes per pixel and is keyed by the process ID shared with
                // the helper, for example 1920 x 1080 x 4 = 8,294,400 bytes.
                if (this.MemoryBuffer != null)
                {
                    // A mapping from an earlier Connect is released before a new one under the
                    // same process ID is opened.
                    this.MemoryBuffer.Dispose();
                }

                // Width and Height are read back from the helper through the proxy getters, so the
                // size follows what the helper holds after connecting.
                this.MemoryBuffer = SharedMemoryBuffer.NewInstanceRead(this.process.ID, this.Width * this.Height * 4);

                this.connected = true;
                // Clearing this re-arms unexpected-exit reporting after an earlier Disconnect.
                this.disconnecting = false;
            }

            // Returned exactly as given, negative values included; the IRDPSession.Connect
            // implementation reinterprets it as uint.
            return status;
        }

        public void Disconnect()
        {
            // Set before the request is sent so that a helper exit caused by it is seen as
            // expected.
            this.disconnecting = true;

            // When the helper is already gone, only the flag is set and no request is sent. The
            // connected field is not cleared by this method in either case.
            if (this.process.Connected)
            {
                this.process.RDPProxy.Disconnect();
            }
        }

        public string GetErrorInfoString(int code)
        {
            return this.process.RDPProxy.GetErrorInfoString(code);
        }

        /// <summary>
        /// The length travels separately from the text; the one-argument overload below supplies
        /// text.Length.
        /// </summary>
        public void SendClipboard(string text, int length)
        {
            this.process.RDPProxy.SendClipboard(text, length);
        }

        /// <summary>
        /// Flags and scancode go to the helper unchanged; no check is made here that a session is
        /// connected.
        /// </summary>
        public void SendKeyboardInput(int keyFlags, uint scancode)
        {
            this.process.RDPProxy.SendKeyboardInput(keyFlags, scancode);
        }

        /// <summary>
        /// Coordinates are passed as given, with no scaling or clipping against Width and Height.
        /// </summary>
        public void SendMouseInput(int flags, int x, int y)
        {
            this.process.RDPProxy.SendMouseInput(flags, x, y);
        }

        public void SendOnVirtualChannel(string channelName, string data)
        {
            this.process.RDPProxy.SendOnVirtualChannel(channelName, data);
        }

        /// <summary>
        /// Takes a single UTF-16 code unit, which is passed on unchanged.
        /// </summary>
        public void SendUnicodeKeyboardInput(char unicode)
        {
            this.process.RDPProxy.SendUnicodeKeyboardInput(unicode);
        }

        public void StartUpdateProcess()
        {
            this.process.RDPProxy.StartUpdateProcess();
        }

        #region IRDPSession (the newer session interface)

        /// <summary>
        /// The helper's link back to the client carries no gateway message, PIN, pre-authentication
        /// or user notification callback: these are kept but never raised.
        /// </summary>
        public OnGatewayMessage OnGatewayMessage { get; set; }
        public OnPinRequest OnPinRequest { get; set; }
        public OnPreAuthentication OnPreAuthentication { get; set; }
        public OnUserNotification OnUserNotification { get; set; }

        /// <summary>
        /// Status of the last Connect; non-zero is its error.
        /// </summary>
        private int connectStatus;

        /// <summary>
        /// An explicit implementation, so the public int Connect stays available. In the default
        /// unchecked context a status of -1 becomes 4294967295.
        /// </summary>
        uint IRDPSession.Connect() => (uint)Connect();

        /// <summary>
        /// Returns null before the first successful Connect and after Close.
        /// </summary>
        public IMemoryBuffer GetBuffer() => this.MemoryBuffer;

        /// <summary>
        /// The code is widened to uint the same way as Connect's result, and no second value is
        /// supplied. GetErrorInfoString is the member here that maps a code to text.
        /// </summary>
        public RdpError GetConnectionError() => connectStatus == 0 ? null : new RdpError((uint)connectStatus, null);

        /// <summary>
        /// text must not be null, because its Length is read here before anything is forwarded.
        /// </summary>
        public void SendClipboard(string text) => SendClipboard(text, text.Length);

        /// <summary>
        /// The cast keeps only the low 16 bits of the int; for example 0x41 arrives as 'A'.
        /// </summary>
        void IRDPSession.SendUnicodeKeyboardInput(int unicode) => SendUnicodeKeyboardInput((char)unicode);

        /// <summary>
        /// The helper has no focus, synchronize or monitor layout request: nothing is sent.
        /// </summary>
        public bool SendFocusInEvent(short toggleStates) => false;
        public bool SendSynchronizeEvent(uint flags) => false;
        public bool SendMonitorLayout(uint width, uint height, uint desktopScaleFactor, uint deviceScaleFactor) => false;

        /// <summary>
        /// Hands the settings the helper knows to it; the performance flags become its switches.
        /// </summary>
        public void SetSettings(RDPSettings settings)
        {
            // Every assignment goes through the public setter, so the values reach the helper one
            // at a time in this order. If one of them throws, the values before it stay set in the
            // helper.
            AlternateShell = settings.AlternateShell;
            CodecLevel = settings.CodecLevel;
            ColorDepth = settings.ColorDepth;
            ConsoleMode = settings.ConsoleMode;
            DesktopScaleFactor = settings.DesktopScaleFactor;
            DeviceScaleFactor = settings.DeviceScaleFactor;
            Domain = settings.Domain;
            GatewayBypassLocal = settings.GatewayBypassLocal;
            GatewayDomain = settings.GatewayDomain;
            GatewayHostname = settings.GatewayHostname;
            GatewayHttpTransport = settings.GatewayHttpTransport;
            GatewayPassword = settings.GatewayPassword;
            GatewayPort = settings.GatewayPort;
            GatewayRPCTransport = settings.GatewayRPCTransport;
            GatewayUsername = settings.GatewayUsername;
            Height = settings.Height;
            Host = settings.Host;
            // The settings' layout value is cast to int here, matching the int property.
            KeyboardLayout = (int)settings.KeyboardLayout;
            LoadBalanceInfo = settings.LoadBalanceInfo;
            LogFileName = settings.LogFileName;
            LogFilePath = settings.LogFilePath;
            UseNLA = settings.UseNLA;
            UseTLS = settings.UseTLS;
            Password = settings.Password;
            Port = settings.Port;
            PreConnectionBlob = settings.PreConnectionBlob;
            RedirectAllDrives = settings.RedirectAllDrives;
            RedirectClipboard = settings.RedirectClipboard;
            RedirectHomeDrive = settings.RedirectHomeDrive;
            RedirectAudio = settings.RedirectAudio;
            RedirectCapture = settings.RedirectCapture;
            RedirectPrinters = settings.RedirectPrinters;
            RedirectSmartcards = settings.RedirectSmartcards;
            RestrictedAdminMode = settings.RestrictedAdminMode;
            ShellWorkingDirectory = settings.ShellWorkingDirectory;
            SmartSizing = settings.SmartSizing;
            Username = settings.Username;
            Width = settings.Width;

            // All six switches are written every time, set or cleared, so values from an earlier
            // call do not linger. For example, flags with only the wallpaper and theming bits set
            // give true for DisableWallpaper and DisableThemes and false for the other four.
            uint flags = settings.PerformanceFlags;
            DisableWallpaper = (flags & NativeRdp.PERF_DISABLE_WALLPAPER) != 0;
            DisableFullWindowDrag = (flags & NativeRdp.PERF_DISABLE_FULLWINDOWDRAG) != 0;
            DisableMenuAnims = (flags & NativeRdp.PERF_DISABLE_MENUANIMATIONS) != 0;
            DisableThemes = (flags & NativeRdp.PERF_DISABLE_THEMING) != 0;
            // These last two bits enable rather than disable, so a set bit turns the feature on.
            AllowFontSmoothing = (flags & NativeRdp.PERF_ENABLE_FONT_SMOOTHING) != 0;
            AllowDesktopComposition = (flags & NativeRdp.PERF_ENABLE_DESKTOP_COMPOSITION) != 0;
        }

        /// <summary>
        /// Same as Close: the helper is shut down if it is still linked, and the frame buffer is
        /// released.
        /// </summary>
        public void Dispose() => Close();

        #endregion

        /// <summary>
        /// Called when the helper exits; it stays silent if the helper is still running or the exit
        /// followed Disconnect.
        /// </summary>
        private void ConnectionStatusChanged(object sender, EventArgs e)
        {
            // process.Connected is the helper link. If it is still up, the event reports some
            // status change other than an exit, and nothing is raised.
            if (this.process.Connected || this.disconnecting)
            {
                return;
            }

            // disconnecting starts out false, so a helper exit before any Connect, even during
            // Launch, also counts as unexpected. With no handler set, the exit goes unreported.
            if (this.OnUnexpectedTermination != null)
            {
                this.OnUnexpectedTermination();
            }
        }

        /// <summary>
        /// The status callback is attached before Launch so that an exit during launch is still
        /// observed.
        /// </summary>
        private void Initialize(string overridePath)
        {
            // overridePath is handed to RDPProcess unchanged; this class does not read it.
            this.process = new RDPProcess(overridePath);
            this.process.OnConnectionStatusChangeCallback = ConnectionStatusChanged;
            // A false result is only recorded; no exception is thrown and the process object is
            // kept, so later members still reach this instance.
            this.launched = this.process.Launch();
        }

        /// <summary>
        /// The screen buffer size depends on Width and Height read from the helper, not on the
        /// width and height passed in, so the helper must already report the new size.
        /// </summary>
        private void OnDesktopSizeChangedProxy(int width, int height)
        {
            // When the launch failed, the buffer is left as it is and the caller's resize handler
            // is not called either.
            if (!launched)
            {
                return;
            }

            // The old mapping is released before the new one is opened under the same ID; the
            // caller is notified only after the new buffer is in place.
            this.MemoryBuffer.Dispose();
            // For a resize to 1280 x 720, the new mapping is 1280 x 720 x 4 = 3,686,400 bytes,
            // provided the helper already reports those sizes through Width and Height.
            this.MemoryBuffer = SharedMemoryBuffer.NewInstanceRead(this.process.ID, this.Width * this.Height * 4);

            if (localDesktopSizeChangedCallback != null)
            {
                // Receives the width and height from the helper's callback, which may differ from
                // the values used to size the buffer if the helper has not yet updated its own.
                localDesktopSizeChangedCallback(width, height);
            }
        }
    }
}
