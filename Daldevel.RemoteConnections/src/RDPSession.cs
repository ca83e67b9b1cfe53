/*
 * Wraps a native RDP client as one session. Connect copies RDPSettings into the native client,
 * allocates the frame buffers, hooks the native callbacks and blocks until the connection attempt
 * ends. StartUpdateProcess then runs a high-priority thread that pumps native events until running
 * is cleared or the connection drops. Native callbacks are passed on to the public delegate
 * properties. desktopSizeLock guards the frame buffers shared by the event loop, the resize and
 * region callbacks, and Cleanup, which runs at most once. SetSettings and AddRedirectedDrive must
 * come before Connect, and StartUpdateProcess after a successful Connect.
 */
using Daldevel.Rdp;
using Daldevel.Rdp.Native;
using Foundation;

namespace Daldevel.RemoteConnections
{
    public partial class RDPSession : NSObject, IRDPSession , IDisposable
    {
        /// <summary>
        /// Maps a drive name to a local path; Connect passes each pair to the native client. TryAdd
        /// keeps the first path when a name is added twice.
        /// </summary>
        private readonly Dictionary<string, string> redirectedDrives = new Dictionary<string, string>();

        /// <summary>
        /// Held while the resize callback swaps the buffers and dimensions, while the region
        /// callback copies into MemoryBuffer, while the update loop hands the buffer handle to the
        /// native event check, and while Cleanup disposes the buffers.
        /// </summary>
        private object desktopSizeLock = new object();
        /// <summary>
        /// Returned by Connect when native creation or buffer allocation fails, or when a failed
        /// connect leaves no connection error with a code.
        /// </summary>
        private const int PreConnectFailed = 0x20001;

        private RDPSettings settings = new RDPSettings();

        /// <summary>
        /// Shared by all sessions: counts native clients that are published to Rdp and not yet
        /// disposed. While it is zero, Connect sets up process-wide logging and SSPI logging;
        /// otherwise it leaves them as they are.
        /// </summary>
        private static int activeSessionCount;
        /// <summary>
        /// 0 until Cleanup first runs; Interlocked.Exchange flips it to 1 so the teardown body runs
        /// only once.
        /// </summary>
        private int cleanedUp;
        /// <summary>
        /// Set by Close. Connect checks it after the blocking native connect returns, so a Close
        /// that arrives during connect tears the session down.
        /// </summary>
        private volatile bool closed;
        /// <summary>
        /// True only while Connect is inside the native connect call; Dispose skips Cleanup during
        /// that time.
        /// </summary>
        private volatile bool connectActive;
        /// <summary>
        /// Error read from the native client right after Rdp.Connect, whether or not it succeeded;
        /// it is reset at the start of each Connect.
        /// </summary>
        private RdpError connectError;
        private UnifiedMemoryBuffer gpuBuffer;
        private int height;
        private IMemoryBuffer memoryBuffer;
        /// <summary>
        /// Loop condition for UpdateProcess. StartUpdateProcess sets it; Close, Disconnect and a
        /// lost connection clear it.
        /// </summary>
        private bool running;
        /// <summary>
        /// True while UpdateProcess is running. Dispose leaves cleanup to that thread, which calls
        /// Cleanup when its loop ends.
        /// </summary>
        private bool updateProcessActive;
        private int width;
        /// <summary>
        /// Log tag passed to the native WLog calls.
        /// </summary>
        private const string Tag = "Remote Desktop Manager";

        /// <summary>
        /// Reports whether the update loop was started and not yet stopped, not the result of the
        /// handshake.
        /// </summary>
        public bool Connected => running;
        public int Height { get => height; set => height = value; }

        public bool Launched => true;

        /// <summary>
        /// Called by the server authentication callback when stored credentials are missing or the
        /// reason is not Server or BrokerRedirect. If it is null, authentication returns false.
        /// </summary>
        public OnAuthentication OnAuthentication
        {
            get;
            set;
        }

        public OnConnectionLost OnConnectionLost
        {
            get;
            set;
        }

        public OnDefaultCursor OnDefaultCursor
        {
            get;
            set;
        }

        public OnDesktopSizeChanged OnDesktopSizeChanged
        {
            get;
            set;
        }

        public OnDisconnectionCompleted OnDisconnectionCompleted
        {
            get;
            set;
        }

        public OnError OnError
        {
            get;
            set;
        }

        public OnFreeCursor OnFreeCursor
        {
            get;
            set;
        }

        /// <summary>
        /// Gateway counterpart of OnAuthentication, called by the gateway authentication callback
        /// under the same rule.
        /// </summary>
        public OnAuthentication OnGatewayAuthentication
        {
            get;
            set;
        }

        public OnGatewayMessage OnGatewayMessage
        {
            get;
            set;
        }

        public OnNewCursor OnNewCursor
        {
            get;
            set;
        }

        public OnPinRequest OnPinRequest
        {
            get;
            set;
        }

        public OnPreAuthentication OnPreAuthentication
        {
            get;
            set;
        }

        public OnRegionUpdated OnRegionUpdated
        {
            get;
            set;
        }

        public OnServerClipboard OnServerClipboard
        {
            get;
            set;
        }

        public OnSetCursor OnSetCursor
        {
            get;
            set;
        }

        public OnUserNotification OnUserNotification { get; set; }

        public OnVerifyCertificate OnVerifyCertificate
        {
            get;
            set;
        }

        public OnVerifyX509Certificate OnVerifyX509Certificate
        {
            get;
            set;
        }

        /// <summary>
        /// The setter rounds down to an even number: assigning 1025 stores 1024. Height is stored
        /// as given.
        /// </summary>
        public int Width { get => width; set => width = value - (value % 2); }

        /// <summary>
        /// The setter disposes the previous buffer before storing the new one, so assigning null
        /// releases the buffer.
        /// </summary>
        private UnifiedMemoryBuffer GPUBuffer
        {
            get => gpuBuffer;
            set
            {
                gpuBuffer?.Dispose();
                gpuBuffer = value;
            }
        }

        /// <summary>
        /// Like GPUBuffer, replacing or nulling this disposes the old buffer, including when a
        /// failed Connect left one behind.
        /// </summary>
        private IMemoryBuffer MemoryBuffer
        {
            get { return memoryBuffer; }
            set
            {
                memoryBuffer?.Dispose();
                memoryBuffer = value;
            }
        }

        /// <summary>
        /// Null until Connect passes its allocation checks. It is set back to null when a connect
        /// fails and when Cleanup runs.
        /// </summary>
        private NativeRdp Rdp
        {
            get;
            set;
        }

        /// <summary>
        /// Drives are only handed to the native client inside Connect, so this must be called
        /// before Connect.
        /// </summary>
        public void AddRedirectedDrive(string name, string path)
        {
            redirectedDrives.TryAdd(name, path);
        }

        /// <summary>
        /// AbortConnect breaks a blocking native connect. Connect then sees closed and cleans up,
        /// and the update loop stops at its next check.
        /// </summary>
        public void Close()
        {
            closed = true;
            running = false;
            Rdp?.AbortConnect();
        }

        /// <summary>
        /// Blocks until the native connect finishes. It returns 0 on success, otherwise the native
        /// error code or PreConnectFailed.
        /// </summary>
        public uint Connect()
        {
            connectError = null;

            // With multiple monitors the desktop is their bounding box. For example, monitors at
            // (0,0) 1920x1080 and (1920,0) 1280x1024 give 0..3200 by 0..1080, so the desktop is
            // 3200x1080.
            if (settings.UseMultimon && settings.MonitorLayout is { Length: > 0 })
            {
                var minX = int.MaxValue;
                var minY = int.MaxValue;
                var maxX = int.MinValue;
                var maxY = int.MinValue;
                foreach (var monitor in settings.MonitorLayout)
                {
                    if (monitor.X < minX) minX = monitor.X;
                    if (monitor.Y < minY) minY = monitor.Y;
                    if (monitor.X + monitor.Width > maxX) maxX = monitor.X + monitor.Width;
                    if (monitor.Y + monitor.Height > maxY) maxY = monitor.Y + monitor.Height;
                }
                Width = maxX - minX;
                Height = maxY - minY;
            }
            else
            {
                // With retina optimisation the logical size is scaled and the fraction truncated:
                // 1280x800 at ScaleFactor 2.0 becomes 2560x1600.
                Height = settings.OptimizeForRetinaDisplays ? (int)(settings.Height * settings.ScaleFactor) : settings.Height;
                Width = settings.OptimizeForRetinaDisplays ? (int)(settings.Width * settings.ScaleFactor) : settings.Width;
            }

            // Only the first active session configures logging. A previous log file is deleted
            // first, and any deletion error, such as a missing file, is ignored.
            using (var log = new Log())
            {
                if (activeSessionCount == 0)
                {
                    if (!string.IsNullOrEmpty(settings.LogFilePath) && !string.IsNullOrEmpty(settings.LogFileName))
                    {
                        var logPath = System.IO.Path.Combine(settings.LogFilePath, settings.LogFileName);
                        try { System.IO.File.Delete(logPath); } catch { }
                        log.SetAppenderType(Log.AppenderType.FILE);
                        log.Configure("outputfilename", settings.LogFileName);
                        log.Configure("outputfilepath", settings.LogFilePath);
                        log.Level = (uint)NativeRdp.WLOG_DEBUG;
                    }
                    else
                    {
                        log.SetAppenderType(Log.AppenderType.NONE);
                        log.Level = (uint)NativeRdp.WLOG_FATAL;
                    }
                }
            }

            // Nothing has been allocated yet, so this failure path has nothing to release.
            if (!NativeRdp.TryCreate(out var rdp))
                return PreConnectFailed;

            // SSPI log settings are filled in only when the native client has none, and the level
            // defaults to INFO.
            if (activeSessionCount == 0 && !string.IsNullOrEmpty(settings.SspiLogFile))
            {
                if (string.IsNullOrEmpty(rdp.SspiLogPath))
                    rdp.SspiLogPath = settings.SspiLogFile;
                if (string.IsNullOrEmpty(rdp.SspiLogLevel))
                    rdp.SspiLogLevel = "INFO";
            }

            // The buffer uses 4 bytes per pixel: 1920x1080 needs 8,294,400 bytes.
            MemoryBuffer = NewFrameBuffer(Width * Height * 4);

            // In unified-memory mode a second buffer is created. If that fails the native client
            // is disposed, but the count is not touched because it has not been incremented yet.
            if (settings.UseUnifiedMemory)
            {
                GPUBuffer = UnifiedMemoryBuffer.Create(Width, Height, 4);
                if (GPUBuffer == null)
                {
                    rdp.Dispose();
                    return PreConnectFailed;
                }
            }

            if (MemoryBuffer == null)
            {
                rdp.Dispose();
                return PreConnectFailed;
            }

            // The native client returns the size it accepted. That value goes through the Width
            // setter, so the width becomes even, and is written back into both the session and the
            // settings.
            settings.Height = Height = (int)rdp.SetDesktopHeight((uint)Height);
            settings.Width = Width = (int)rdp.SetDesktopWidth((uint)Width);

            // Rdp is published and counted only after every allocation check has passed. This is
            // why the earlier failure paths dispose the local rdp without decrementing.
            Rdp = rdp;

            Interlocked.Increment(ref activeSessionCount);

            // Each configured monitor is copied field by field into the native monitor array.
            if (settings.UseMultimon && settings.MonitorLayout is { Length: > 0 })
            {
                var monitors = new NativeRdp.RdpMonitor[settings.MonitorLayout.Length];
                for (var i = 0; i < settings.MonitorLayout.Length; i++)
                {
                    var m = settings.MonitorLayout[i];
                    monitors[i] = new NativeRdp.RdpMonitor
                    {
                        X = m.X,
                        Y = m.Y,
                        Width = m.Width,
                        Height = m.Height,
                        IsPrimary = m.IsPrimary,
                        OrigScreen = m.OrigScreen
                    };
                }
                Rdp.SetMonitorDefinitions(monitors);
                Rdp.MonitorCount = (uint)monitors.Length;
                Rdp.UseMultimon = true;
            }

            // The native client draws the initial frame into MemoryBuffer; a resize later supplies
            // a new target through OnDesktopSizeChangedCallback.
            Rdp.InitialBuffer = MemoryBuffer.Handle;

            // Picks the first non-empty value of Documents, HOME, the temp path and "/tmp". Select
            // is lazy, so later candidates are evaluated only when earlier ones are empty.
            Rdp.HomePath = new Func<string>[]
            {
                () => System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments),
                () => System.Environment.GetEnvironmentVariable("HOME"),
                () => System.IO.Path.GetTempPath(),
                () => "/tmp"
            }.Select(f => f()).FirstOrDefault(s => !string.IsNullOrEmpty(s));

            NativeRdp.WLog_DBG(Tag, $"HomePath {Rdp.HomePath} ConfigPath {Rdp.ConfigPath}");
            Rdp.SetConsoleMode(settings.ConsoleMode, settings.RestrictedAdminMode);

            // The blob wrapper is disposed as soon as its handle and length have been assigned.
            if (!string.IsNullOrEmpty(settings.LoadBalanceInfo))
            {
                using (var blob = new NativeRdp.SettingsPointerString(settings.LoadBalanceInfo))
                {
                    Rdp.LoadBalanceInfo = (blob.Handle, blob.Length);
                }
            }

            Rdp.RedirectClipboard = settings.RedirectClipboard;
            // Managed clipboard support is configured only when redirection is on. After a
            // successful connect, EnableManagedClipboard decides which clipboard events are
            // subscribed.
            if (settings.RedirectClipboard)
            {
                var cliprdr = new CliprdrSettings
                {
                    EnableManagedClipboard = true,
                    SupportRichText = true,
                    SupportUnicodeText = true,
                    SupportBitmap = true,
                    RenderTimeout = TimeSpan.FromSeconds(30)
                };
                Rdp.ClipboardSettings = cliprdr;
            }

            // Null connection fields are passed as empty strings.
            Rdp.SetConnectionInfo(
                settings.Host ?? string.Empty,
                settings.Username ?? string.Empty,
                settings.Password ?? string.Empty,
                settings.Domain ?? string.Empty,
                (uint)settings.ColorDepth,
                settings.Port,
                settings.CodecLevel,
                settings.EnableMstscCredentialParsing ? CredentialParsingBehaviour.ParseMstsc : CredentialParsingBehaviour.Disabled);

            Rdp.SetSecurityInfo(settings.UseTLS, settings.UseNLA, settings.UseRDP);
            // Extended security follows NLA, but a pre-connection blob further down turns it off
            // again.
            Rdp.ExtSecurity = settings.UseNLA;

            // Only module value 1 sends a custom SSPI module path. The auth package value is cast
            // directly to the native enum.
            if (settings.SSPIModule == 1)
                Rdp.SspiModule = settings.SSPIModulePath;

            Rdp.SspiAuthPackage = (SspiSettings.AuthPackage)settings.SSPIAuthPackage;

            if (!string.IsNullOrEmpty(settings.KerberosKdcUrl))
                Rdp.KerberosKdcUrl = settings.KerberosKdcUrl;
            if (!string.IsNullOrEmpty(settings.UserSpecifiedServerName))
                Rdp.UserSpecifiedServerName = settings.UserSpecifiedServerName;

            // A pre-connection blob is sent as HyperVInfo and disables extended security set
            // above.
            if (!string.IsNullOrEmpty(settings.PreConnectionBlob))
            {
                Rdp.ExtSecurity = false;
                Rdp.HyperVInfo = settings.PreConnectionBlob;
            }

            if (!string.IsNullOrEmpty(settings.ClientHostname))
                Rdp.ClientHostname = settings.ClientHostname;

            // With retina auto-scaling the scale is given in percent: ScaleFactor 2.0 becomes 200.
            // Otherwise DesktopScaleFactor is used as stored. The device scale factor is passed
            // either way.
            Rdp.SetScaleFactor(settings.OptimizeForRetinaDisplays && settings.AutoScaleWithScreen
                ? (uint)(settings.ScaleFactor * 100)
                : (uint)(settings.DesktopScaleFactor), (uint)settings.DeviceScaleFactor);

            // Auto-detection overrides both the connection type and the performance flags. Without
            // it, a connection type of 0 leaves the native default in place, and the flags are
            // always applied.
            if (settings.NetworkAutoDetect)
            {
                Rdp.NetworkConnectionType = NativeRdp.CONNECTION_TYPE_AUTODETECT;
            }
            else
            {
                if (settings.NetworkConnectionType != 0)
                    Rdp.NetworkConnectionType = settings.NetworkConnectionType;

                Rdp.PerformanceFlags = settings.PerformanceFlags;
            }

            Rdp.TcpAckTimeout = (uint)settings.TcpAcknowledgementTimeout;
            if (settings.ForceIPv4)
                Rdp.ForceIPvX = 4;
            // OpenH264 decoding turns on AVC444, AVC444v2 and H264 graphics together.
            if (settings.EnableOpenH264Decoding)
            {
                Rdp.OpenH264LibraryPath = settings.OpenH264LibraryPath;
                Rdp.GfxAVC444 = true;
                Rdp.GfxAVC444v2 = true;
                Rdp.GfxH264 = true;
            }

            Rdp.BitmapCacheEnabled = settings.BitmapPersistence;
            // Full glyph support is paired with accepting unannounced orders from the server.
            if (settings.GlyphCacheEnabled)
            {
                Rdp.GlyphSupportLevel = NativeRdp.GLYPH_SUPPORT_FULL;
                Rdp.AllowUnanouncedOrdersFromServer = true;
            }

            Rdp.CompressionEnabled = settings.CompressionEnabled;
            // The compression level is sent only when compression is enabled.
            if (settings.CompressionEnabled)
                Rdp.CompressionLevel = settings.CompressionLevel;

            Rdp.CoalesceMaxIntervalMs = settings.CoalesceMaxIntervalMs;
            Rdp.CoalesceRegionUpdates = settings.CoalesceRegionUpdates;

            // Smart sizing takes precedence; dynamic resolution and display control are enabled
            // only when smart sizing is off.
            if (settings.SmartSizing)
                Rdp.SmartSizing = settings.SmartSizing;
            else if (settings.DynamicResolution)
            {
                Rdp.DynamicResolutionUpdate = true;
                Rdp.SupportDisplayControl = true;
            }

            Rdp.KeyboardLayout = settings.KeyboardLayout;

            Rdp.RedirectAllDrives = settings.RedirectAllDrives;
            Rdp.RedirectHomeDrive = settings.RedirectHomeDrive;
            Rdp.RedirectPrinters = settings.RedirectPrinters;
            Rdp.RedirectSmartCards = settings.RedirectSmartcards;
            Rdp.RedirectWebAuthN = settings.RedirectWebAuthn;
            Rdp.AlternateShell = settings.AlternateShell;
            Rdp.ShellWorkingDirectory = settings.ShellWorkingDirectory;

            // Registers the drives collected by AddRedirectedDrive.
            foreach (KeyValuePair<string, string> pair in redirectedDrives)
                Rdp.RedirectDrive(pair.Key, pair.Value);

            Rdp.SetRedirectAudio(settings.RedirectAudio, settings.RedirectCapture);


            // The clipboard events are left out here; they are subscribed only after a successful
            // connect.
            Rdp.OnAuthenticate += OnAuthenticateCallback;
            Rdp.OnGatewayAuthenticate += OnGatewayAuthenticateCallback;
            Rdp.OnRegionUpdated += OnRegionUpdatedCallback;
            Rdp.OnDesktopSizeChanged += OnDesktopSizeChangedCallback;
            Rdp.OnVerifyCertificate += OnVerifyCertificateCallback;
            Rdp.OnVerifyX509CertificateEx += OnVerifyX509CertificateCallback;
            Rdp.OnError += OnErrorCallback;
            Rdp.OnNewCursor += OnNewCursorCallback;
            Rdp.OnFreeCursor += OnFreeCursorCallback;
            Rdp.OnSetCursor += OnSetCursorCallback;
            Rdp.OnDefaultCursor += OnDefaultCursorCallback;
            Rdp.OnGatewayMessage += OnGatewayMessageCallback;
            Rdp.OnUserNotification += OnUserNotificationCallback;
            Rdp.OnPinRequest += OnPinRequestCallback;
            OpenJumpChannels();


            // Gateway settings are applied only when a gateway hostname is set, with null fields
            // sent as empty strings.
            if (!string.IsNullOrEmpty(settings.GatewayHostname))
            {
                Rdp.SetGatewaySettings(
                    settings.GatewayHostname ?? string.Empty,
                    settings.GatewayPort,
                    settings.GatewayUsername ?? string.Empty,
                    settings.GatewayPassword ?? string.Empty,
                    settings.GatewayDomain ?? string.Empty,
                    settings.GatewayBypassLocal,
                    settings.GatewayHttpTransport,
                    settings.GatewayRPCTransport,
                    settings.EnableMstscCredentialParsing ? CredentialParsingBehaviour.ParseMstsc : CredentialParsingBehaviour.Disabled);
            }

            if (!string.IsNullOrEmpty(settings.GatewayAccessToken))
                Rdp.GatewayAccessToken = settings.GatewayAccessToken;

            if (!string.IsNullOrEmpty(settings.NowAgentDvcPipeName))
                Rdp.NowProtoSettings = new NowProtoSettings(true, settings.NowAgentDvcPipeName);

            // Smartcard logon overrides the SSPI module and auth package set earlier, forces
            // NTLM_KERBEROS and turns on NLA security.
            if (settings.SmartcardLogonEnabled)
            {
                Rdp.SspiModule = settings.SSPIModulePath;
                Rdp.SspiAuthPackage = SspiSettings.AuthPackage.NTLM_KERBEROS;
                Rdp.SspiPkcs11ModulePath = settings.PKCS11ModulePath;
                Rdp.SspiSCardType = "system";
                Rdp.WinSCardUseSystemSmartCard = true;
                Rdp.WinSCardSmartCardContainerName = settings.SmartcardContainerName;
                Rdp.WinSCardCertificateFileData = settings.SmartcardCertificateData;
                Rdp.SmartcardLogon = true;
                Rdp.NlaSecurity = true;
                Rdp.WinSCardModule = settings.SSPIModulePath;
                Rdp.Pkcs11Module = settings.PKCS11ModulePath;
            }

            // connectActive spans the blocking call so that Dispose does not tear the session down
            // underneath it.
            connectActive = true;
            var status = Rdp.Connect();
            connectError = Rdp.GetConnectionError();
            if (status)
            {
                // Close was called during the connect, so Cleanup unsubscribes, frees the buffers,
                // decrements the count and disposes Rdp. Because cleanedUp is now set, later
                // Cleanup calls do nothing.
                if (closed)
                {
                    Cleanup();
                    connectActive = false;
                    return connectError?.Code ?? 0;
                }

                // Managed clipboard mode uses the failure and copy-gate events; otherwise plain
                // text changes are forwarded through OnClipboardChanged.
                if (Rdp.ClipboardSettings.EnableManagedClipboard)
                {
                    Rdp.OnClipboardOperationFailed += OnClipboardOperationFailed;
                    Rdp.OnBeforeClientCopy += OnBeforeClientCopy;
                    Rdp.OnBeforeServerCopy += OnBeforeServerCopy;
                }
                else
                {
                    Rdp.OnClipboardChanged += OnClipboardChanged;
                }

                connectActive = false;
                return 0;
            }

            // Failed connect: the session keeps the native error code, or PreConnectFailed when
            // there is none, then unhooks the callbacks, disposes the client and reverses the
            // count increment.
            var error = connectError?.Code ?? PreConnectFailed;
            Rdp.OnAuthenticate -= OnAuthenticateCallback;
            Rdp.OnGatewayAuthenticate -= OnGatewayAuthenticateCallback;
            Rdp.OnRegionUpdated -= OnRegionUpdatedCallback;
            Rdp.OnDesktopSizeChanged -= OnDesktopSizeChangedCallback;
            Rdp.OnVerifyCertificate -= OnVerifyCertificateCallback;
            Rdp.OnVerifyX509CertificateEx -= OnVerifyX509CertificateCallback;
            Rdp.OnError -= OnErrorCallback;
            Rdp.OnNewCursor -= OnNewCursorCallback;
            Rdp.OnFreeCursor -= OnFreeCursorCallback;
            Rdp.OnSetCursor -= OnSetCursorCallback;
            Rdp.OnDefaultCursor -= OnDefaultCursorCallback;
            Rdp.Dispose();
            Interlocked.Decrement(ref activeSessionCount);
            Rdp = null;

            // The buffers are released only when the session was closed; otherwise they stay
            // allocated and GetBuffer still returns them.
            if (closed)
            {
                MemoryBuffer = null;
                GPUBuffer = null;
            }

            connectActive = false;
            return error;
        }

        /// <summary>
        /// Clears the region handler and stops the loop. The native disconnect and Cleanup happen
        /// on the update thread once the loop exits.
        /// </summary>
        public void Disconnect()
        {
            OnRegionUpdated = null;
            running = false;
        }

        /// <summary>
        /// In unified-memory mode callers get the GPU buffer; otherwise they get the CPU frame
        /// buffer.
        /// </summary>
        public IMemoryBuffer GetBuffer() => settings.UseUnifiedMemory ? GPUBuffer : MemoryBuffer;

        public RdpError GetConnectionError() => connectError;

        public string GetErrorInfoString(int code) => NativeRdp.GetLastErrorString((uint)code);

        /// <summary>
        /// This and the other Send methods call Rdp directly and need a successful Connect; Rdp is
        /// null before that and after Cleanup. Only SendMonitorLayout checks for null.
        /// </summary>
        public void SendClipboard(string text)
        {
            Rdp.SendClipboard(text);
        }

        public bool SendFocusInEvent(short toggleStates)
        {
            return Rdp.SendFocusInEvent(toggleStates);
        }

        public void SendKeyboardInput(int keyFlags, uint scancode)
        {
            Rdp.SendScanCode(keyFlags, scancode);
        }

        public bool SendMonitorLayout(uint width, uint height, uint desktopScaleFactor, uint deviceScaleFactor)
        {
            if (Rdp == null) return false;
            return Rdp.SendMonitorLayout(width, height, desktopScaleFactor, deviceScaleFactor);
        }

        public void SendMouseInput(int flags, int x, int y)
        {
            Rdp.SendCursorEvent(x, y, flags);
        }

        public bool SendSynchronizeEvent(uint flags)
        {
            return Rdp.SendSynchronizeEvent(flags);
        }

        /// <summary>
        /// Sends the same 16-bit code twice, first with true and then with false.
        /// </summary>
        public void SendUnicodeKeyboardInput(int unicode)
        {
            Rdp.SendUnicode((ushort)unicode, true);
            Rdp.SendUnicode((ushort)unicode, false);
        }

        /// <summary>
        /// Replaces the whole settings object. Connect later writes the accepted Width and Height
        /// back into it.
        /// </summary>
        public void SetSettings(RDPSettings settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// Starts the background update thread that processes RDP events.
        /// </summary>
        public void StartUpdateProcess()
        {
            // running is set before the thread starts so that the loop condition is already true
            // on its first check.
            running = true;
            new Thread(UpdateProcess) { Priority = ThreadPriority.Highest }.Start();
        }

        /// <summary>
        /// Cleans up only when neither Connect nor the update loop is active. Otherwise the update
        /// loop calls Cleanup when it ends, or Connect does when it sees closed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!updateProcessActive && !connectActive)
                Cleanup();

            base.Dispose(disposing);
        }

        private void Cleanup()
        {
            // The first caller sets the flag to 1 and proceeds; every later call returns
            // immediately.
            if (Interlocked.Exchange(ref cleanedUp, 1) != 0)
                return;

            // Unhooks every callback that Connect may have added, including the clipboard events
            // of both modes.
            if (Rdp != null)
            {
                Rdp.OnAuthenticate -= OnAuthenticateCallback;
                Rdp.OnGatewayAuthenticate -= OnGatewayAuthenticateCallback;
                Rdp.OnRegionUpdated -= OnRegionUpdatedCallback;
                Rdp.OnDesktopSizeChanged -= OnDesktopSizeChangedCallback;
                Rdp.OnVerifyCertificate -= OnVerifyCertificateCallback;
                Rdp.OnVerifyX509CertificateEx -= OnVerifyX509CertificateCallback;
                Rdp.OnError -= OnErrorCallback;
                Rdp.OnNewCursor -= OnNewCursorCallback;
                Rdp.OnFreeCursor -= OnFreeCursorCallback;
                Rdp.OnSetCursor -= OnSetCursorCallback;
                Rdp.OnDefaultCursor -= OnDefaultCursorCallback;
                Rdp.OnClipboardOperationFailed -= OnClipboardOperationFailed;
                Rdp.OnBeforeClientCopy -= OnBeforeClientCopy;
                Rdp.OnBeforeServerCopy -= OnBeforeServerCopy;
                Rdp.OnClipboardChanged -= OnClipboardChanged;
                Rdp.OnGatewayMessage -= OnGatewayMessageCallback;
                Rdp.OnUserNotification -= OnUserNotificationCallback;
                Rdp.OnPinRequest -= OnPinRequestCallback;
            }

            // Lock before disposing buffers to prevent use-after-free:
            // OnRegionUpdatedCallback copies from GPUBuffer while holding desktopSizeLock,
            // so we must wait for any in-flight callback to finish before disposing.
            lock (desktopSizeLock)
            {
                MemoryBuffer = null;
                GPUBuffer = null;
            }

            // The count is decremented only when Rdp is non-null, which matches the single
            // increment made when Rdp was published.
            if (Rdp != null)
            {
                Interlocked.Decrement(ref activeSessionCount);
                Rdp.Dispose();
                Rdp = null;
            }
        }

        private int GetLastError() => (int)Rdp.GetLastError();

        /// <summary>
        /// Always requests mstsc-style credential parsing. When both a username and a password are
        /// stored and the reason is Server or BrokerRedirect, it returns true without calling the
        /// handler and leaves the ref values as received. Otherwise the handler decides, and false
        /// is returned when no handler is set.
        /// </summary>
        private bool OnAuthenticateCallback(ref string username, ref string password, ref string domain, ref CredentialParsingBehaviour parsingBehaviour, NativeRdp.AuthReason reason)
        {
            parsingBehaviour = CredentialParsingBehaviour.ParseMstsc;
            if (!string.IsNullOrEmpty(settings.Username) && !string.IsNullOrEmpty(settings.Password) && (reason == NativeRdp.AuthReason.Server || reason == NativeRdp.AuthReason.BrokerRedirect))
                return true;

            return OnAuthentication?.Invoke(ref username, ref password, ref domain) ?? false;
        }

        /// <summary>
        /// Copies from the client side are always allowed; OnBeforeServerCopy does the same for
        /// server copies.
        /// </summary>
        private bool OnBeforeClientCopy()
        {
            return true;
        }

        private bool OnBeforeServerCopy()
        {
            return true;
        }

        private void OnClipboardChanged(string text)
        {
            OnServerClipboard?.Invoke(text);
        }

        /// <summary>
        /// Clipboard failures are only logged and are not passed on to callers.
        /// </summary>
        private void OnClipboardOperationFailed(object sender, ClipboardFailureEventArgs e)
        {
            NativeRdp.WLog_ERR(Tag, $"Clipboard operation {e.Operation} failed ({e.Reason})");
        }

        private void OnDefaultCursorCallback()
        {
            OnDefaultCursor?.Invoke();
        }

        /// <summary>
        /// The new buffers are allocated under the lock, and the setters dispose the old ones. The
        /// handle returned becomes the native drawing target. Listeners are told of the new size
        /// after the lock is released.
        /// </summary>
        private IntPtr OnDesktopSizeChangedCallback(int width, int height)
        {
            IntPtr buffer;
            lock (desktopSizeLock)
            {
                Width = width;
                Height = height;
                MemoryBuffer = NewFrameBuffer(width * height * 4);

                if (settings.UseUnifiedMemory)
                    GPUBuffer = UnifiedMemoryBuffer.Create(width, height, 4);
                buffer = MemoryBuffer.Handle;
            }

            OnDesktopSizeChanged?.Invoke(width, height);
            return buffer;
        }

        private void OnErrorCallback(int code)
        {
            if (OnError != null) OnError(code);
        }

        /// <summary>
        /// The handler's result is converted to an IntPtr, and IntPtr.Zero is returned when no
        /// handler is set.
        /// </summary>
        private IntPtr OnFreeCursorCallback(IntPtr id)
        {
            if (OnFreeCursor != null)
                return (IntPtr)OnFreeCursor(id);

            return IntPtr.Zero;
        }

        /// <summary>
        /// Like the server callback, stored gateway credentials make this return true without
        /// prompting.
        /// </summary>
        private bool OnGatewayAuthenticateCallback(ref string username, ref string password, ref string domain, ref CredentialParsingBehaviour parsingBehaviour, NativeRdp.AuthReason reason)
        {
            parsingBehaviour = CredentialParsingBehaviour.ParseMstsc;
            if (!string.IsNullOrEmpty(settings.GatewayUsername) && !string.IsNullOrEmpty(settings.GatewayPassword) && (reason == NativeRdp.AuthReason.Server || reason == NativeRdp.AuthReason.BrokerRedirect))
                return true;

            return OnGatewayAuthentication?.Invoke(ref username, ref password, ref domain) ?? false;
        }

        /// <summary>
        /// Without a handler, gateway messages are accepted (true).
        /// </summary>
        private bool OnGatewayMessageCallback(uint type, bool displayMandatory, bool consentMandatory, string message)
        {
            return OnGatewayMessage?.Invoke(type, displayMandatory, consentMandatory, message) ?? true;
        }

        private void OnNewCursorCallback(IntPtr id, IntPtr data, uint x, uint y, uint w, uint h, uint hotX, uint hotY)
        {
            if (OnNewCursor != null) OnNewCursor(id, data, x, y, w, h, hotX, hotY);
        }

        /// <summary>
        /// Without a handler the PIN request fails (false) and pin is left unchanged.
        /// </summary>
        private bool OnPinRequestCallback(ref string pin)
        {
            return OnPinRequest?.Invoke(ref pin) ?? false;
        }

        /// <summary>
        /// Under the lock, the rectangle is clipped to the current desktop size. For example,
        /// x=1900 with width=100 on a 1920-wide desktop copies 20 columns. A copy from the GPU
        /// buffer into MemoryBuffer happens only when GPUBuffer exists. The handler receives the
        /// unclipped rectangle, outside the lock.
        /// </summary>
        private void OnRegionUpdatedCallback(int x, int y, int width, int height)
        {
            lock (desktopSizeLock)
            {
                if (MemoryBuffer == null) return;

                int clampedWidth = Math.Min(width, Width - x);
                int clampedHeight = Math.Min(height, Height - y);

                if (x >= 0 && y >= 0 && clampedWidth > 0 && clampedHeight > 0)
                {
                    var buf = GPUBuffer;
                    buf?.CopyRegionTo(MemoryBuffer.Handle, x, y, clampedWidth, clampedHeight, Width, 4);
                }
            }

            if (OnRegionUpdated != null)
                OnRegionUpdated(x, y, width, height);
        }

        private void OnSetCursorCallback(IntPtr id)
        {
            if (OnSetCursor != null) OnSetCursor(id);
        }

        private void OnUserNotificationCallback(ulong correlationId, bool cancel, string message, uint timeoutMs, NativeRdp.UserNotificationMessage notificationMessage)
        {
            OnUserNotification?.Invoke(correlationId, cancel, message, timeoutMs, notificationMessage);
        }

        /// <summary>
        /// Only the subject, issuer and fingerprint are forwarded. Without a handler the
        /// certificate is rejected.
        /// </summary>
        private bool OnVerifyCertificateCallback(
            string host,
            short port,
            string commonName,
            string subject,
            string issuer,
            string fingerprint,
            uint flags)
        {
            if (OnVerifyCertificate == null) return false;

            return OnVerifyCertificate(subject, issuer, fingerprint);
        }

        /// <summary>
        /// The handler returns an int, and only 1 accepts the certificate; any other value, or no
        /// handler, rejects it.
        /// </summary>
        private bool OnVerifyX509CertificateCallback(string certificate, string hostname, short port, uint flags)
        {
            if (OnVerifyX509Certificate == null) return false;

            return OnVerifyX509Certificate(certificate, hostname, port, flags) == 1;
        }

        /// <summary>
        /// Each pass waits for native events, then processes them under the lock using the current
        /// buffer handle. If the buffer is null because Cleanup ran, the loop stops. If event
        /// processing fails, OnConnectionLost is raised once and the loop ends. After the loop the
        /// session disconnects natively, ignoring any errors, raises OnDisconnectionCompleted and
        /// calls Cleanup; the finally block always clears updateProcessActive.
        /// </summary>
        private void UpdateProcess()
        {
            updateProcessActive = true;
            try
            {
                while (running == true)
                {
                    Rdp.WaitForSingleObject();

                    var status = false;
                    lock (desktopSizeLock)
                    {
                        if (MemoryBuffer == null) break;

                        var handle = MemoryBuffer.Handle;
                        status = Rdp.CheckEventHandles(handle);
                    }

                    if (!status)
                    {
                        if (OnConnectionLost != null)
                        {
                            OnConnectionLost();
                            break;
                        }
                        else
                            break;
                    }
                }
                // Still true only when the loop ended on its own, such as after a lost connection
                // or a freed buffer, so Disconnect is called to clear the region handler and the
                // flag.
                if (running == true)
                    Disconnect();

                try
                {
                    Rdp.Disconnect();
                }
                catch
                {
                    // Ignore disconnect errors since we are exiting the update process
                }

                if (OnDisconnectionCompleted != null)
                    OnDisconnectionCompleted();

                Cleanup();
            }
            finally
            {
                updateProcessActive = false;
            }
        }
    }
}
