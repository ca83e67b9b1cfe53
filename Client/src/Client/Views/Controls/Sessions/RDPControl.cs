/*
 * Hosts one remote desktop session inside a GTK event box and bridges it to the desktop. Setup
 * must run first: it builds an RDPConfiguration from the connection and the global options,
 * resolves sizing and screen size, and creates the SessionView. Connect then creates the session,
 * may prompt for credentials, and connects, retrying once with network-level authentication
 * flipped. PerformAfterConnect wires the session's rendering, cursor, clipboard and disconnection
 * callbacks and starts updates. After that, GTK key, button, scroll and motion events are turned
 * into RDP input and scaled through SessionView. Cursors are shared between session callbacks and
 * UI-thread code under a lock.
 */
using Core;
using Core.StatisticsObjects;
using Daldevel.Crypto;
using Daldevel.NativeSessions;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Timers;
using Client.Enums;
using Client.Manager;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Window = Gtk.Window;
using Timer = System.Timers.Timer;

namespace Client.Views.Controls.Sessions
{
    /// <summary>
    /// The event box receives the pointer and keyboard events, and the SessionView added as its
    /// child draws the remote desktop.
    /// </summary>
    public class RDPControl : EventBox
    {
        private const int DefaultPort = 3389;
        /// <summary>
        /// Created disabled by Setup and enabled by PerformAfterConnect only when an after-login
        /// program is configured; its Elapsed handler types that program into the remote Run box.
        /// </summary>
        private Timer afterLoginTimer;
        private Connection connection;
        /// <summary>
        /// Set by ServerClipboardChanged just before the server's text is written to the local
        /// clipboard, so the ClipboardUpdated call that follows does not send the same text back.
        /// </summary>
        private bool ignoreClipboardUpdate;
        /// <summary>
        /// Set while resolving the screen size; Connect then sizes the session from the renderer
        /// widget's allocation instead of a fixed width and height.
        /// </summary>
        private bool isCurrentWorkArea;
        private bool isSmartReconnecting;
        private bool needSmartReconnect;
        private OpenConnectionMode openConnectionMode;
        /// <summary>
        /// Serialized copy of the connection taken before the credential prompt, so a cancelled
        /// prompt can restore the connection as it was.
        /// </summary>
        private string originalConnection;
        private IRDPSession session;
        /// <summary>
        /// Outcome of the last connect attempt; LogOffMacro reads it and Disconnect marks it
        /// unsuccessful.
        /// </summary>
        private RDPConnectionResult result;
        /// <summary>
        /// Maps each remote cursor id to its GTK cursor and native data pointer. Session callbacks
        /// and UI-thread code both touch it, so every access is inside lock(cursors).
        /// </summary>
        private readonly Dictionary<long, RDPCursor> cursors = new Dictionary<long, RDPCursor>();
        /// <summary>
        /// Hardware keycodes pressed in this widget and not yet released; OnFocusOutEvent sends a
        /// release for each so the remote side does not keep keys held after focus is lost.
        /// </summary>
        private readonly List<uint> keysPressed = new List<uint>();

        public RDPControl()
        {
            // Without these masks GTK delivers no motion or scroll events to the widget, so remote
            // pointer moves and wheel input would stop.
            AddEvents((int)(Gdk.EventMask.PointerMotionMask | Gdk.EventMask.ScrollMask));
            // Keyboard events reach only a focusable widget.
            CanFocus = true;
        }
        

        public SessionView SessionView { get; set; }

        public DisplayStyle DisplayStyle { get; private set; }

        public bool SmartResolution { get; private set; }

        public ErrorCodeReceived ErrorCodeReceived { get; set; }

        public ChannelDataReceived ChannelDataReceived { get; set; }

        /// <summary>
        /// Setup reloads this from the connection unless AttemptingToReconnect is set, in which
        /// case the remaining count is kept.
        /// </summary>
        public int AutoReconnectionAttemps { get; set; }

        public bool AttemptingToReconnect { get; set; }

        public bool AutoReconnectEnabled { get; private set; }

        public bool DynamicResolution { get; private set; }

        /// <summary>
        /// False when no session has been created yet.
        /// </summary>
        public bool IsConnected => session?.IsRunning ?? false;

        public bool SmartReconnecting { get; set; }

        public bool SmartReconnectActivated { get; set; }

        public bool SmartSizingActivated { get; set; }

        private RDPConfiguration Configuration { get; set; }

        private ApplicationIntegrationMode IntegrationMode { get; set; }

        public bool CheckForSmartReconnect(Gdk.Rectangle previousAllocation)
        {
            // True when the remote desktop size differs from the given allocation. For example, a
            // 1920x1080 session against a 1920x1040 allocation returns true. The session must
            // already exist.
            return session.Width != previousAllocation.Width || session.Height != previousAllocation.Height;
        }

        public int Connect()
        {
            // Returns -1 on any failure and 0 on success. InitializeSession copies the
            // Configuration built by Setup, so Setup must have run first.
            if (!InitializeSession())
            {
                return -1;
            }

            // The work-area case takes the renderer widget's current allocation, which is known
            // only once the view is laid out, rather than a size fixed during Setup.
            if (isCurrentWorkArea)
            {
                session.Width = ((Widget)SessionView.Renderer).AllocatedWidth;
                session.Height = ((Widget)SessionView.Renderer).AllocatedHeight;
            }

            session.OnAuthentication = OnAuthentication;
            session.OnVerifyRDPX509Certificate = OnVerifyRdpx509Certificate;


            // The prompt is skipped during a smart reconnect so the credentials entered earlier
            // are reused.
            if (Configuration.AlwaysPromptCredential && !SmartReconnecting)
            {
                this.originalConnection = SerializationManager.SaveObjectToString(this.connection);
                var isCancel = false;

                ResponseType result = ResponseType.None;

                var prompt = new Client.Windows.RDPCredentialsPromptWindow(this.connection);
                // The dialog runs through ThreadManager.Invoke, and isCancel is read right after
                // this call returns.
                ThreadManager.Invoke(
                    delegate
                    {
                        result = (ResponseType)prompt.Run();
                        if (result == ResponseType.Ok)
                        {
                            // Both the session's configuration and this control's Configuration
                            // get the entered values, so later reconnects built from Configuration
                            // reuse them.
                            session.Configuration.Domain = this.Configuration.Domain = prompt.Domain;
                            session.Configuration.Username = this.Configuration.Username = prompt.Username;
                            session.Configuration.Password = this.Configuration.Password = prompt.Password;
                            prompt.Dispose();
                        }
                        else
                        {
                            prompt.Dispose();
                            // Cancel restores the connection from the serialized copy taken before
                            // the prompt opened.
                            this.connection = SerializationManager.LoadObjectFromString<Connection>(this.originalConnection, false);
                            isCancel = true;
                        }
                    }, false, false);

                if (isCancel)
                {
                    return -1;
                }
                this.SmartReconnecting = false;
            }

            this.result = session.Connect();
            if (!this.result.Succesful)
            {
                // On this specific error the NLA setting is inverted and a second connect is
                // tried. The inverted value is also stored in Configuration, so it carries over to
                // later connects.
                if (RDPHelper.GetConnectError(this.result.ErrorCode) == RDPHelper.ConnectError.CONNECT_FAILED_PDU_AND_UNAUTH)
                {
                    session.Configuration.UseNLA = this.Configuration.UseNLA = !this.Configuration.UseNLA;
                    this.result = session.Connect();
                }

                if (!this.result.Succesful)
                {
                    // A sandboxed session that failed both attempts is closed here. The plain
                    // session type is left as it is.
                    if (session is SandboxedRDPSession s)
                    {
                        s.Close();
                    }
                }
            }

            if (!this.result.Succesful)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// The sandboxed session is closed before the running check, so it is closed even when it
        /// is no longer running. The clipboard listener is always removed; the region callback is
        /// removed only when the session is still running.
        /// </summary>
        public void Disconnect()
        {
            if (session != null)
            {
                if (session is SandboxedRDPSession s)
                {
                    s.Close();
                }

                ClipboardManager.Listeners -= ClipboardUpdated;

                if (session.IsRunning)
                {
                    try
                    {
                        session.OnRegionUpdated = (RegionUpdated)null;
                        session.Disconnect();
                        this.result.Succesful = false;
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Each Windows-style INPUT entry becomes one key event. A clear KEYUP flag means key down.
        /// With the UNICODE flag set, the Scan field is sent as a character; otherwise the Vk field
        /// is sent as a virtual key code.
        /// </summary>
        public void DispatchInput(INPUT[] inputs)
        {
            foreach (var input in inputs)
            {
                var keydown = (input.Data.Keyboard.Flags & (uint)KeyEventFlags.KEYEVENTF_KEYUP) == 0;
                var scancode = input.Data.Keyboard.Vk;
                var unicode = (input.Data.Keyboard.Flags & (uint)KeyEventFlags.KEYEVENTF_UNICODE) != 0;

                if (unicode)
                {
                    session.SendKeyboardInput((char)input.Data.Keyboard.Scan, keydown);
                }
                else
                {
                    session.SendKeyboardInput((VirtualKeyCode)scancode, keydown);
                }
            }
        }

        public Gdk.Pixbuf GetThumbnail(int width, int height)
        {
            return SessionView.Renderer.GetThumbnail(width, height);
        }

        /// <summary>
        /// Types a sign-out command into the remote session by sending keystrokes and pausing
        /// between them. It runs only after a successful connect.
        /// </summary>
        public void LogOffMacro()
        {
            if (!result.Succesful)
                return;

            // A connection with the primary-server role gets Ctrl+C here instead of opening the
            // Run box.
            if (connection != null &&
                connection.HasServerFeatureRole(Daldevel.RemoteDesktopManager.ServerFeatureRole.PrimaryServer))
            {
                SendKeyWithModifier((uint)(ExtendedScanCode.KEY_C),
                    (uint)ExtendedScanCode.LEFT_CONTROL, 0);
            }
            else
            {
                // If not primary server
                // First choice : Windows + R
                SendKeyWithModifier((uint)(ExtendedScanCode.KEY_R),
                    (uint)ExtendedScanCode.LEFT_WINDOWS, 0, RDPConstants.KBD_FLAGS_EXTENDED);
                Thread.Sleep(250); // wait for run to open

                // type in the command and all that
                SendKeyWithModifier((uint)(ExtendedScanCode.KEY_A),
                    (uint)ExtendedScanCode.LEFT_CONTROL, 0);
            }

            // The command comes from the global option. LogOff sends "shutdown /l", ForceLogOff
            // adds "/f", and any other value sends "logoff".
            switch (OptionManager.Options.RDPLogOffMacroType)
            {
                case RDPLogOffMacroType.LogOff:
                    SendKeystrokes("shutdown /l");
                    break;
                case RDPLogOffMacroType.ForceLogOff:
                    SendKeystrokes("shutdown /l /f");
                    break;
                case RDPLogOffMacroType.WindowsSignOut:
                default:
                    SendKeystrokes("logoff");
                    break;
            }

            // These pauses let the typed text land in the remote field before Enter is sent.
            Thread.Sleep(100);

            Thread.Sleep(100);
            SendKey((uint)(ScanCode.RETURN));

        }

        /// <summary>
        /// Called after Connect succeeds. The handlers and renderer are set up before
        /// StartUpdateProcess, so no region or cursor update arrives before a handler exists.
        /// </summary>
        public void PerformAfterConnect()
        {
            session.OnRegionUpdated = OnRegionUpdated;
            session.OnDesktopSizeChanged = OnDesktopSizeChanged;
            SessionView.SetSize(session.Width, session.Height);
            // The renderer draws straight from the session's memory buffer at the session's size.
            SessionView.Renderer.Initialize(session.MemoryBuffer, session.Width, session.Height);

            session.OnNewCursor = OnNewCursor;
            session.OnFreeCursor = OnFreeCursor;
            session.OnSetCursor = OnSetCursor;
            session.OnDefaultCursor = OnDefaultCursor;

            // When disconnection completes, the handler clears the cursor callbacks and then
            // itself, so the session no longer calls into this control.
            session.OnDisconnectionCompleted = () =>
            {
                session.OnDisconnectionCompleted = null;
                session.OnNewCursor = null;
                session.OnSetCursor = null;
                session.OnFreeCursor = null;
                session.OnDefaultCursor = null;
            };
            
            ClipboardManager.Listeners += ClipboardUpdated;

            session.StartUpdateProcess();

            // The timer was created disabled in Setup. It starts counting AfterLoginDelay
            // milliseconds only now, once the session is running.
            afterLoginTimer.Enabled = Configuration.UseExecuteAfterLogin;
            // Called with null to push the local Num, Caps and Scroll Lock states to the new
            // session.
            OnFocusInEvent(null);
        }

        public void ResetReconnectAttemps()
        {
            // Restores the full attempt count from the connection.
            AutoReconnectionAttemps = connection.RDP.AutoReconnectionAttempts;
        }

        public void ResetSessionViewSize()
        {
            SessionView.SetSize(session.Width, session.Height);
        }

        /// <summary>
        /// Must run before Connect and before the control is shown, because it creates
        /// Configuration, the after-login timer and the SessionView that OnShown adds as a child.
        /// It returns true on every path.
        /// </summary>
        public bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
        {
            // A connection set to None falls back to the integration mode from the global options.
            IntegrationMode = connection.ApplicationIntegrationMode;
            if (IntegrationMode == ApplicationIntegrationMode.None)
            {
                IntegrationMode = OptionManager.Options.RDPApplicationIntegrationMode;
            }

            this.openConnectionMode = openConnectionMode;

            // During a reconnect the remaining attempt count is kept, so repeated Setup calls do
            // not reset it.
            AutoReconnectionAttemps = AttemptingToReconnect
                ? AutoReconnectionAttemps
                : connection.RDP.AutoReconnectionAttempts;

            AutoReconnectEnabled = connection.AutoReconnection;

            // The port falls back to DefaultPort when HostPort is zero or negative. The codec
            // level, authentication package and TCP ack timeout fall back to the global options
            // when the connection leaves them unset.
            Configuration = new RDPConfiguration
            {
                Host = connection.Host,
                Port = connection.HostPort <= 0 ? DefaultPort : connection.HostPort,
                Username = connection.RDP.UserName,
                Domain = connection.RDP.Domain ?? string.Empty,
                Password = connection.RDP.Password,
                CodecLevel = GetCodecLevel(connection.RDP.FreeRDPCodecLevel, false),
                UseNLA = connection.RDP.NetworkLevelAuthentication,
                UseTLS = connection.RDP.TlsSecurity,
                ScreenSizingMode = connection.RDP.ScreenSizingMode,
                ScreenSize = connection.ScreenSize,
                AlwaysPromptCredential = connection.PromptCredentials,
                UseConsoleMode = connection.Console,
                UseRestrictAdminMode = connection.RDP.RestrictedAdminMode,
                RedirectAudio = RDPService.GetSoundHookIntValue(connection.SoundHook),
                RedirectAudioCapture = connection.RDP.AudioCaptureRedirectionMode,
                RedirectPrinters = connection.UsesPrinters,
                RedirectSerialPorts = connection.UsesSerialPorts,
                RedirectHardDrives = connection.UsesHardDrives,
                RedirectClipboard = connection.UsesClipboard,
                RedirectSmartCards = connection.UsesSmartDevices,
                RedirectAllDrives = connection.RDP.RedirectRootMac,
                RedirectHomeFolder = connection.RDP.RedirectHomeMac,
                RedirectSpecificFolders = connection.RDP.RedirectDrivesMac,
                RedirectedDrives = connection.RDP.RedirectedDrives,
                UseAlternateShell = !string.IsNullOrEmpty(connection.AlternateShell),
                UseSeamlessMode = connection.RDP.RemoteApp,
                UseExecuteAfterLogin = !string.IsNullOrEmpty(connection.RDP.AfterLoginProgram),
                AlternateShell = connection.AlternateShell,
                ShellWorkingDirectory = connection.ShellWorkingDirectory,
                RemoteApplicationProgram = connection.RDP.RemoteApplicationProgram,
                RemoteApplicationCmdLine = connection.RDP.RemoteApplicationCmdLine,
                AfterLoginProgram = connection.RDP.AfterLoginProgram,
                AfterLoginDelay = connection.RDP.AfterLoginDelay,
                DisableWallpaper = connection.DisableWallpaper,
                AllowFontSmoothing = connection.FontSmoothing,
                AllowDesktopComposition = connection.DesktopComposition,
                EnableBitmapCache = !connection.DisableBitmapCache,
                DisableFullWindowDrag = connection.DisableFullWindowDrag,
                DisableMenuAnims = connection.DisableMenuAnims,
                DisableThemes = connection.DisableThemes,
                LoadBalancingInfo = connection.RDP.LoadBalanceInfo,
                AuthentificationLevel = connection.AuthentificationLevel,
                GatewayHostname = BusinessHelper.TrimPort(connection.RDP.GatewayHostname),
                GatewayPort = (uint)BusinessHelper.ExtractPort(connection.RDP.GatewayHostname, 443),
                GatewayUsername = connection.RDP.GatewayUserName,
                GatewayPassword = connection.RDP.GatewayPassword,
                GatewayDomain = connection.RDP.GatewayDomain,
                GatewayBypassLocal = connection.RDP.GatewayUsageMethod ==
                                     RDPGatewayUsageMethod.UseTheseRdsSettingsIfTheRdsServerIsUnavailableBypassGatewayForLocalAddresses,
                OpenGatewayIfNoPing = connection.RDP.PingForGateway,
                OptimizeForXRDP = connection.RDP.OptimizeForXRDP,
                PromptCredentialOnce = connection.RDP.PromptCredentialOnce,
                GatewayProfileUsageMethod = connection.RDP.GatewayProfileUsageMethod,
                GatewayUsageMethod = connection.RDP.GatewayUsageMethod,
                HyperVInstance = connection.RDP.HyperVInstanceID,
                UseEnhancedMode = connection.RDP.UseEnhancedSessionMode,
                RDPType = connection.RDP.RDPType,
                EnableMSTSCCredentialParsing = connection.RDP.EnableMstscCredentialParsing,
                AuthenticationPackageList = RDPManager.GetAuthenticationPackageStringValue(
                    connection.RDP.RdpAuthenticationPackage == RDPAuthenticationPackage.None
                        ? OptionManager.Options.RDPAuthenticationPackage
                        : connection.RDP.RdpAuthenticationPackage),
                UserSpecifiedServerName = connection.RDP.UserSpecifiedServerName,
                UseRDP = connection.RDP.RdpSecurity,

                TcpAckTimeout = (uint)(connection.RDP.TcpAcknowledgementTimeout == 0
                    ? OptionManager.Options.RDPTcpAcknowledgementTimeout
                    : connection.RDP.TcpAcknowledgementTimeout)
            };

            // A connection SSPI module of None defers to the option. The module path is set only
            // when the resolved type is DaldevelSspi and the library file exists in the
            // application directory.
            if (((connection.RDP.SspiModuleType == SspiModuleType.None)
                    ? OptionManager.Options.RDPSspiModuleType
                    : connection.RDP.SspiModuleType) == SspiModuleType.DaldevelSspi)
            {
                string libDaldevelSspiPath = System.IO.Path.Combine(FileManager.ApplicationDirectory, "libDaldevelSspi.so");
                if (System.IO.File.Exists(libDaldevelSspiPath))
                {
                    Configuration.SSPIModule = libDaldevelSspiPath;
                }
            }

            string kerberosKdcUrl = string.Empty;
            // A KDC URL is set only for DNS SRV detection with a proxy name. Otherwise
            // Configuration.KerberosKdcUrl keeps whatever value it already had.
            if (connection.RDP.KDCDetectionMethod == RDPKDCDetectionMethod.DNSSRVResource && 
                !string.IsNullOrEmpty(connection.RDP.KDCProxyName))
            {
                kerberosKdcUrl = RDPManager.KdcProxyNameToUrl(connection.RDP.KDCProxyName);
            }

            if (!string.IsNullOrEmpty(kerberosKdcUrl))
            {
                Configuration.KerberosKdcUrl = kerberosKdcUrl;
            }

            // This call can also change Configuration.Port for Hyper-V connections, so it must
            // come after Configuration exists.
            Configuration.PreConnectionBlob = GetPreConnectionBlob(connection, connection.HostPort);

            // This reads the sizing mode before ResolveScreenSettings replaces Default, so a
            // Default mode yields Scrollbar here.
            DisplayStyle = Configuration.ScreenSizingMode == RDPScreenSizingMode.SmartSizingOriginalRatio
                ? DisplayStyle.Scale
                : DisplayStyle.Scrollbar;

            // Stored before ResolveScreenSettings, because ResolveScreenSize reads custom and RDP
            // screen dimensions from this.connection.
            this.connection = connection;

            // The connection's layout string wins. An empty one falls back to the option, and if
            // both are empty KeyboardLayoutID is left unset.
            var keyboardLayoutStr = connection.RDP.KeyboardLayoutStr;
            if (string.IsNullOrEmpty(keyboardLayoutStr))
            {
                keyboardLayoutStr = OptionManager.Options.RDPKeyboardLayout;
            }

            if (!string.IsNullOrEmpty(keyboardLayoutStr))
            {
                Configuration.KeyboardLayoutID = RDPService.GetKeyboardLayoutId(keyboardLayoutStr);
            }

            ResolveScreenSettings(Configuration);

            // Applies only when the gateway is neither taken from profile settings nor turned off.
            // The host and port are derived again from the connection's gateway hostname, with 443
            // passed as the fallback port.
            if (Configuration.GatewayProfileUsageMethod != RDPGatewayProfileUsageMethod.UseProfileSettings &&
                Configuration.GatewayUsageMethod != RDPGatewayUsageMethod.DoNotUseAGatewayServer)
            {
                Configuration.GatewayHostname = BusinessHelper.TrimPort(connection.RDP.GatewayHostname);
                Configuration.GatewayPort = (uint)BusinessHelper.ExtractPort(connection.RDP.GatewayHostname, 443);

                // With PromptCredentialOnce, the gateway signs in with the same username, password
                // and domain as the RDP session.
                if (Configuration.PromptCredentialOnce)
                {
                    Configuration.GatewayUsername = Configuration.Username;
                    Configuration.GatewayPassword = Configuration.Password;
                    Configuration.GatewayDomain = Configuration.Domain;
                }
                else
                {
                    Configuration.GatewayUsername = Configuration.GatewayUsername;
                    Configuration.GatewayPassword = Configuration.GatewayPassword;
                    Configuration.GatewayDomain = Configuration.GatewayDomain;
                }

                Configuration.GatewayBypassLocal= this.connection.RDP.GatewayUsageMethod == RDPGatewayUsageMethod.UseTheseRdsSettingsIfTheRdsServerIsUnavailableBypassGatewayForLocalAddresses;
            }

            // A connection value that is off defers to the option; if the option is Default,
            // Unicode input is off.
            if (!this.connection.RDP.SendInputAsUnicode)
            {
                if (OptionManager.Options.RDPSendInputAsUnicode == DefaultBoolean.Default)
                {
                    Configuration.SendUnicode = false;
                }
                else
                {
                    Configuration.SendUnicode = OptionManager.Options.RDPSendInputAsUnicode == DefaultBoolean.Yes;
                }
            }
            else
            {
                // A connection value of true always wins over the option.
                Configuration.SendUnicode = this.connection.RDP.SendInputAsUnicode;
            }

            var codecLevel = connection.RDP.FreeRDPCodecLevel;
            // int.MaxValue marks a connection that defers its codec level to OptionService.
            if (codecLevel == (FreeRDPCodecLevel)int.MaxValue)
            {
                codecLevel = OptionService.FreeRDPCodecLevel;
            }
            // Screen color depth is set only for codec levels that compare at or above AV1.
            if (codecLevel >= FreeRDPCodecLevel.AV1)
            {
                Configuration.ScreenColor = RDPService.GetColorIntValue(connection.ScreenColor);
            }

            // The previous timer is disposed so that calling Setup again does not leave an old
            // timer able to fire the after-login program.
            afterLoginTimer?.Dispose();
            afterLoginTimer = new Timer(Configuration.AfterLoginDelay) {Enabled = false};
            afterLoginTimer.Elapsed += ExecuteAfterLoginProgram;

            return true;
        }

        /// <summary>
        /// Sends a key press and release for the key, with extra flags on both. Exceptions from the
        /// session are swallowed, so a key sent on a dropped session is lost silently.
        /// </summary>
        internal void SendKey(uint key, int additionalKeyFlags = 0)
        {
            try
            {
                session.SendKeyboardInput(key, RDPConstants.KBD_FLAGS_DOWN | additionalKeyFlags);
                session.SendKeyboardInput(key, RDPConstants.KBD_FLAGS_RELEASE | additionalKeyFlags);
            }
            catch
            {
            }
        }

        internal void SendOnVirtualChannel(string channelName, string data)
        {
            session.SendOnVirtualChannel(channelName, data);
        }

        internal bool AdjustDynamicResolution(Gdk.Rectangle newSize)
        {
            // Returns false when there is no session. Device scaling is clamped to 100–180, so 200
            // becomes 180 and 90 becomes 100. Desktop scaling is passed through unchanged.
            return session?.SendMonitorLayout((uint)newSize.Width, (uint)newSize.Height,
                (uint)connection.RDP.DesktopScalingLevel,
                (uint)Math.Clamp(connection.RDP.DeviceScalingLevel, 100, 180)) ?? false;
        }

        /// <summary>
        /// Presses and releases in nested order: modifier down, key down, key up, modifier up.
        /// Unlike SendKey, exceptions are not caught here.
        /// </summary>
        internal void SendKeyWithModifier(uint key, uint modifier, int additionalKeyFlags = 0, int additionalModifierFlags = 0)
        {
            session.SendKeyboardInput(modifier, RDPConstants.KBD_FLAGS_DOWN | additionalModifierFlags);
            session.SendKeyboardInput(key, RDPConstants.KBD_FLAGS_DOWN | additionalKeyFlags);
            session.SendKeyboardInput(key, RDPConstants.KBD_FLAGS_RELEASE | additionalKeyFlags);
            session.SendKeyboardInput(modifier, RDPConstants.KBD_FLAGS_RELEASE | additionalModifierFlags);
        }

        /// <summary>
        /// Ctrl+Alt+Delete to the remote session: both modifiers held around the extended Delete key.
        /// </summary>
        internal void SendCtrlAltDelete()
        {
            session.SendKeyboardInput((uint)ExtendedScanCode.LEFT_CONTROL, RDPConstants.KBD_FLAGS_DOWN);
            SendKeyWithModifier((uint)ExtendedScanCode.DELETE, (uint)ExtendedScanCode.LEFT_ALT, RDPConstants.KBD_FLAGS_EXTENDED);
            session.SendKeyboardInput((uint)ExtendedScanCode.LEFT_CONTROL, RDPConstants.KBD_FLAGS_RELEASE);
        }

        /// <summary>
        /// Sends each character as its own keyboard input with a 4 ms pause between them. A null or
        /// empty string sends nothing.
        /// </summary>
        internal void SendKeystrokes(string keys)
        {
            if (string.IsNullOrEmpty(keys))
                return;

            foreach (var key in keys)
            {
                session.SendKeyboardInput(key);
                Thread.Sleep(4);
            }
        }

        protected override bool OnButtonPressEvent(Gdk.EventButton evnt)
        {
            // GTK reports a separate press event for every click before the double- and
            // triple-press events. These are swallowed so the remote side does not receive extra
            // button presses.
            if (evnt.Type == Gdk.EventType.DoubleButtonPress || evnt.Type == Gdk.EventType.TripleButtonPress)
            {
                return true;
            }

            // Clicking moves keyboard focus here so the keys that follow go to the remote session.
            if (!HasFocus)
            {
                GrabFocus();
                HasFocus = true;
            }

            var button = GetMouseButtonFlags(evnt.Button);
            // Returning false for unmapped buttons lets GTK pass the event on.
            if (button == 0)
            {
                // not handled
                return false;
            }

            int flagDown = RDPConstants.PTRFLAGS_DOWN;
            // The two extra buttons need the X-button down flag instead of the standard down flag,
            // because RDP encodes them in a separate flag set.
            if (button == RDPConstants.PTR_XFLAGS_BUTTON1 || button == RDPConstants.PTR_XFLAGS_BUTTON2)
            {
                flagDown = RDPConstants.PTR_XFLAGS_DOWN;
            }

            var flags = flagDown | button;
            SendMouseInput(flags, evnt.X, evnt.Y);
            return true;
        }

        protected override bool OnButtonReleaseEvent(Gdk.EventButton evnt)
        {
            // Sending the button flag without a down flag marks it as a release in RDP pointer
            // events.
            var button = GetMouseButtonFlags(evnt.Button);
            SendMouseInput(button, evnt.X, evnt.Y);
            return true;
        }

        protected override void OnDestroyed()
        {
            base.OnDestroyed();

            // The listener is removed so the static ClipboardManager no longer calls into a
            // destroyed control.
            ClipboardManager.Listeners -= ClipboardUpdated;
            session?.Disconnect();
        }

        protected override bool OnScrollEvent(Gdk.EventScroll evnt)
        {
            // Only Up and Down are translated; Down adds the negative-wheel flag. Other scroll
            // directions are dropped but still reported as handled.
            if (evnt.Direction == Gdk.ScrollDirection.Down)
            {
                SendMouseInput(RDPConstants.PTRFLAGS_WHEEL | RDPConstants.PTRFLAGS_WHEEL_NEGATIVE | 0x0088, (int)evnt.X,
                    (int)evnt.Y);
            }

            if (evnt.Direction == Gdk.ScrollDirection.Up)
            {
                SendMouseInput(RDPConstants.PTRFLAGS_WHEEL | 0x0078, (int)evnt.X, (int)evnt.Y);
            }

            return true;
        }

        protected override bool OnEnterNotifyEvent(Gdk.EventCrossing evnt)
        {
            // With the full-screen-only hook, the seat's keyboard is grabbed while the pointer is
            // over the control, so system shortcuts reach the remote session.
            if (connection.KeyboardHook == KeyboardHook.FullScreenOnly)
            {
                Display.DefaultSeat.Grab(Window, Gdk.SeatCapabilities.Keyboard, true, null, null, null);
            }

            return base.OnEnterNotifyEvent(evnt);
        }

        protected override bool OnLeaveNotifyEvent(Gdk.EventCrossing evnt)
        {
            // Inferior means the pointer moved into a child such as the SessionView and is still
            // inside the control, so the grab is kept.
            if (connection.KeyboardHook == KeyboardHook.FullScreenOnly && evnt.Detail != Gdk.NotifyType.Inferior)
            {
                Display.DefaultSeat.Ungrab();
            }

            return base.OnLeaveNotifyEvent(evnt);
        }

        #region Keyboard Input Handling

        protected override bool OnFocusInEvent(Gdk.EventFocus evnt)
        {
            // Builds a bit set of the local lock keys so the remote toggle states match the local
            // keyboard.
            short toggleKeyState = 0;
            if (Gdk.Keymap.Default.NumLockState)
            {
                toggleKeyState |= (short)RDPConstants.KBD_SYNC_NUM_LOCK;
            }
            if (Gdk.Keymap.Default.CapsLockState)
            {
                toggleKeyState |= (short)RDPConstants.KBD_SYNC_CAPS_LOCK;
            }
            if (Gdk.Keymap.Default.ScrollLockState)
            {
                toggleKeyState |= (short)RDPConstants.KBD_SYNC_SCROLL_LOCK;
            }

            session?.SendFocusInEvent(toggleKeyState);
            return false;
        }

        protected override bool OnFocusOutEvent(Gdk.EventFocus evnt)
        {
            // keysPressed can hold the same keycode more than once, because each press adds an
            // entry and each release removes only one. Every leftover entry gets its own release
            // here.
            foreach (var key in keysPressed)
            {
                session.SendKeyboardInput(key, false);
            }

            keysPressed.Clear();

            return false;
        }

        protected override bool OnKeyPressEvent(Gdk.EventKey evnt)
        {
            // Returning false with no running session lets GTK handle the key itself.
            if (session == null || !session.IsRunning)
            {
                return false;
            }

            session.SendKeyboardInput(evnt.Key, evnt.State, evnt.KeyValue, evnt.HardwareKeycode, true);
            keysPressed.Add(evnt.HardwareKeycode);
            return true;
        }

        protected override bool OnKeyReleaseEvent(Gdk.EventKey evnt)
        {
            if (session == null || !session.IsRunning)
            {
                return false;
            }

            session.SendKeyboardInput(evnt.Key, evnt.State, evnt.KeyValue, evnt.HardwareKeycode, false);
            // Only the first matching entry is removed.
            if (keysPressed.Contains(evnt.HardwareKeycode))
            {
                keysPressed.Remove(evnt.HardwareKeycode);
            }

            return true;
        }

        protected override bool OnMotionNotifyEvent(Gdk.EventMotion evnt)
        {
            // Moving the pointer over the control takes keyboard focus, so typing goes to the
            // remote session without a click.
            if (!IsFocus)
            {
                GrabFocus();
            }

            SendMouseInput(RDPConstants.PTRFLAGS_MOVE, evnt.X, evnt.Y);
            return true;
        }

        #endregion
        

        protected override void OnShown()
        {
            base.OnShown();
            // SessionView is created in Setup, so Setup must have run before the control is shown.
            Add(SessionView);
            ShowAll();
        }

        /// <summary>
        /// Clipboard text is cut to at most 8500 characters, so a 10000-character copy sends only
        /// the first 8500. The ignore flag is cleared here, and that update is not sent.
        /// </summary>
        private void ClipboardUpdated(object sender, string text)
        {
            if (session == null || !session.IsRunning || !Configuration.RedirectClipboard)
            {
                return;
            }

            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            // This flag is the other half of ServerClipboardChanged: it prevents text that came
            // from the server from being sent back.
            if (ignoreClipboardUpdate)
            {
                ignoreClipboardUpdate = false;
                return;
            }

            var truncatedLength = Math.Min(text.Length, 8500);
            var truncated = text.Substring(0, truncatedLength);
            session.SendClipboard(truncated);
        }

        /// <summary>
        /// Runs on the timer's thread. It returns without stopping the timer while a smart
        /// reconnect is under way, so it fires again after the next interval. Otherwise it stops
        /// the timer, so the program is typed once per start.
        /// </summary>
        private void ExecuteAfterLoginProgram(object sender, ElapsedEventArgs args)
        {
            if (string.IsNullOrEmpty(Configuration.AfterLoginProgram) || SmartReconnecting)
            {
                return;
            }

            afterLoginTimer.Stop();

            if (!session.IsRunning)
                return;

            // Opens Run with Win+R, waits 150 ms, selects any existing text with Ctrl+A so the
            // typed program replaces it, types the program, and presses Enter.
            SendModifiedKey((uint)(ExtendedScanCode.LEFT_WINDOWS), (uint)(ExtendedScanCode.KEY_R));
            Thread.Sleep(150);
            SendModifiedKey((uint)(ExtendedScanCode.LEFT_CONTROL), (uint)(ExtendedScanCode.KEY_A));
            SendKeystrokes(Configuration.AfterLoginProgram);
            Thread.Sleep(150);
            SendKey((uint)(ScanCode.RETURN));
        }

        /// <summary>
        /// Maps a codec choice to a numeric level: H264 is 6, AV1 is 7, and Broadcast or any other
        /// value is 8. int.MaxValue defers once to the option's level; isDefault stops a second
        /// deferral, so an option that is also int.MaxValue gives 8.
        /// </summary>
        private int GetCodecLevel(FreeRDPCodecLevel codec, bool isDefault)
        {
            switch (codec)
            {
                case FreeRDPCodecLevel.H264:
                    return 6;

                case FreeRDPCodecLevel.AV1:
                    return 7;
                
                case FreeRDPCodecLevel.Broadcast:
                    return  8;
                
                case (FreeRDPCodecLevel)int.MaxValue:
                    if (!isDefault)
                    {
                        return GetCodecLevel(OptionManager.Options.FreeRDPCodecLevel, true);
                    }
                    return 8;
                
                default:
                    return 8;
            }
        }

        /// <summary>
        /// Uses the geometry of the monitor showing the main window, with the origin reset to 0,0
        /// so only the width and height carry meaning.
        /// </summary>
        private Gdk.Rectangle GetDisplaySize()
        {
            var display = Gdk.Display.Default.GetMonitorAtWindow(UIManager.FrmMain.GetMainWindow()).Geometry;
            return new Gdk.Rectangle(0, 0, display.Width, display.Height);
        }

        /// <summary>
        /// An explicit preconnection blob always wins. Otherwise a Hyper-V instance ID becomes the
        /// blob, with ";EnhancedMode=1" appended in enhanced mode, so ID X becomes
        /// "X;EnhancedMode=1". In that case a non-positive port is replaced by 2179 in
        /// Configuration. With neither set, it returns null.
        /// </summary>
        private string GetPreConnectionBlob(Connection connection, int port)
        {
            if (!string.IsNullOrEmpty(connection.RDP.PreconnectionBlob))
            {
                return connection.RDP.PreconnectionBlob;
            }

            if (!string.IsNullOrEmpty(connection.RDP.HyperVInstanceID))
            {
                var blob = StringUtils.NullToEmpty(connection.RDP.HyperVInstanceID);

                if (connection.RDP.UseEnhancedSessionMode)
                {
                    blob += ";EnhancedMode=1";
                }
                Configuration.Port = port <= 0 ? 2179 : port;

                return blob;
            }
            return null;
        }

        private int GetMouseButtonFlags(uint button)
        {
            /****
             *
             * More info about mouse flags: https://docs.microsoft.com/en-us/dotnet/api/system.windows.forms.mouseevents
             *
             * More info about xbuttons: https://msdn.microsoft.com/en-us/library/windows/desktop/ms645607(v=vs.85).aspx
             *
             * Extra buttons support: https://gitlab.gnome.org/GNOME/gtk/blob/gtk-3-22/gdk/wayland/gdkevents-wayland.c#L2998-3016
             *
             ****/

            switch (button)
            {
                // GTK numbers buttons as 1 left, 2 middle and 3 right, with 4 and 5 for the wheel
                // and 8 and 9 for the extra buttons. Every other number returns 0, which the press
                // handler leaves to GTK.
                case 1:
                    return RDPConstants.PTRFLAGS_LBUTTON;
                case 2:
                    return RDPConstants.PTRFLAGS_MBUTTON;
                case 3:
                    return RDPConstants.PTRFLAGS_RBUTTON;
                case 4:
                    return RDPConstants.PTRFLAGS_WHEEL;
                case 5:
                    return RDPConstants.PTRFLAGS_WHEEL_NEGATIVE;
                case 8:
                    return RDPConstants.PTR_XFLAGS_BUTTON1;
                case 9:
                    return RDPConstants.PTR_XFLAGS_BUTTON2;
            }

            return 0;
        }

        /// <summary>
        /// Returns false and logs when the session object cannot be constructed. The
        /// SessionPopupWindow integration mode gets the sandboxed session type, and every other
        /// mode gets the in-process one.
        /// </summary>
        private bool InitializeSession()
        {
            try
            {
                if (IntegrationMode == ApplicationIntegrationMode.SessionPopupWindow)
                {
                    this.session = new SandboxedRDPSession();
                }
                else
                {
                    this.session = new RDPSession();
                }
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex, true);
                return false;
            }

            // The session starts with the width and height resolved during Setup. Connect may
            // overwrite them with the renderer's allocation.
            session.Configuration = Configuration;
            session.ErrorCodeReceived = ErrorCodeReceived;
            session.ServerClipboardChanged = ServerClipboardChanged;
            session.Height = Configuration.Height;
            session.Width = Configuration.Width;
            session.OnChannelDataReceived = ChannelDataReceived;
            return true;
        }

        /// <summary>
        /// Runs on the UI thread. A null cursor makes the window use its default pointer.
        /// </summary>
        private void OnDefaultCursor()
        {
            Kernel.UIService.Invoke((System.Action) (() =>
            {
                if (this.Window != null)
                    this.Window.Cursor = (Gdk.Cursor) null;
            }));
        }

        private void OnDesktopSizeChanged(int width, int height)
        {
            // The queued action reads the session's current size rather than the callback's
            // arguments, then points the renderer at the session buffer at that size.
            ThreadManager.Invoke(
                delegate
                {
                    int width = session.Width;
                    int height = session.Height;

                    SessionView.Renderer?.Initialize(session.MemoryBuffer, width, height);
                }, false, false);
        }

        /// <summary>
        /// Removes the cursor and returns its native data pointer to the session so the session can
        /// release it. An unknown id returns IntPtr.Zero.
        /// </summary>
        private nint OnFreeCursor(long id)
        {
            lock (cursors)
            {
                if (!cursors.ContainsKey(id))
                {
                    return IntPtr.Zero;
                }

                var cursor = cursors[id];
                cursors.Remove(id);
                return cursor.data;
            }
        }

        private void OnNewCursor(long id, nint data, uint x, uint y, uint w, uint h, uint hotX, uint hotY)
        {
            // The cursor is built on the UI thread and added to the dictionary only there, so an
            // OnSetCursor for a new id can arrive before the id exists and is then ignored.
            Kernel.UIService.Invoke((System.Action) (() =>
            {
                var cursor = new RDPCursor();

                // Four bytes per pixel with alpha. For example, a 32x32 cursor copies 4096 bytes
                // from the native buffer into a managed array before the Pixbuf is built.
                var size = (int) (w * h) * 4;
                var rgbData = new byte[size];
                Marshal.Copy(data, rgbData, 0, size);
                var pixbuf = new Gdk.Pixbuf(rgbData, Gdk.Colorspace.Rgb, true, 8, (int) w, (int) h,
                    (int) w * 4);

                // The native pointer is kept so OnFreeCursor can hand it back. A repeated id makes
                // Dictionary.Add throw inside the UI action.
                cursor.data = data;
                cursor.cursor = new Gdk.Cursor(Display, pixbuf, (int) hotX, (int) hotY);
                lock (cursors)
                {
                    cursors.Add(id, cursor);
                }
            }));
        }

        private void OnRegionUpdated(int x, int y, int width, int height)
        {
            SessionView.Renderer.RegionUpdated(new Gdk.Rectangle(x, y, width, height));
        }

        /// <summary>
        /// Called by the session when it needs credentials. Returning false refuses authentication;
        /// returning true passes the entered values back through the ref parameters.
        /// </summary>
        private bool OnAuthentication(ref string username, ref string password, ref string domain)
        {
            // Starting from Reject means that if the dialog does not set a response,
            // authentication is refused.
            var response = ResponseType.Reject;

            string promptUsername = null;
            string promptPassword = null;
            string promptDomain = null;

            var prompt = new Client.Windows.RDPCredentialsPromptWindow(connection);
            ThreadManager.Invoke(
                delegate
                {
                    response = (ResponseType)prompt.Run();
                    promptUsername = prompt.Username;
                    promptPassword = prompt.Password;
                    promptDomain = prompt.Domain;
                    prompt.Dispose();
                }, false, false);

            // Only Cancel and Reject refuse. Any other response returns the prompt's values, even
            // empty ones.
            if (response == ResponseType.Cancel || response == ResponseType.Reject)
            {
                return false;
            }

            username = promptUsername;
            password = promptPassword;
            domain = promptDomain;
            return true;
        }

        private bool OnVerifyRdpx509Certificate(string data, string hostname, short port, uint flags)
        {
            // UseDefault on the connection defers to the option. DoNotCheckCertificate accepts
            // every certificate without parsing it.
            var authLevel = Configuration.AuthentificationLevel == AuthentificationLevel.UseDefault ? OptionManager.Options.RDPAuthenticationLevel : Configuration.AuthentificationLevel;

            if (authLevel == AuthentificationLevel.DoNotCheckCertificate)
            {
                return true;
            }

            var rdp_certificate = data;
            byte[] rdp_cert_bytes;
            // PEM text has its markers and line breaks stripped before Base64 decoding. Any other
            // string is decoded as Base64 directly, and Convert.FromBase64String throws
            // FormatException on invalid input.
            if (rdp_certificate.Contains("-----BEGIN CERTIFICATE-----",StringComparison.Ordinal))
            {
                // cert is a x509 certificate, strip begin and end markers
                rdp_cert_bytes = Convert.FromBase64String(rdp_certificate
                    .Replace("-----BEGIN CERTIFICATE-----", string.Empty,StringComparison.Ordinal)
                    .Replace("-----END CERTIFICATE-----", string.Empty,StringComparison.Ordinal)
                    .Replace("\r", string.Empty,StringComparison.Ordinal)
                    .Replace("\n", string.Empty, StringComparison.Ordinal));
            }
            else
            {
                // assume raw x509 certificate
                rdp_cert_bytes = Convert.FromBase64String(rdp_certificate);
            }

            return CertificateManager.ValidateCertificate(new X509Certificate2(rdp_cert_bytes), authLevel);
        }

        private void OnSetCursor(long id)
        {
            // The first check avoids queuing a UI call for an id that was never added.
            lock (cursors)
            {
                if (!cursors.ContainsKey(id))
                {
                    return;
                }
            }

            Kernel.UIService.Invoke(delegate
            {
                // The id is checked again on the UI thread, because OnFreeCursor may have removed
                // it after the first check.
                lock (cursors)
                {
                    if (this.Window != null && cursors.TryGetValue(id, out var cursor))
                    {
                        this.Window.Cursor = cursor.cursor;
                    }
                }
            });
        }

        private void ResolveScreenSize(RDPConfiguration configuration, ScreenSize size, bool isDefault)
        {
            // Console mode always forces full screen, whatever size is configured.
            if (openConnectionMode == OpenConnectionMode.ConsoleMode)
            {
                size = ScreenSize.FullScreen;
            }

            // Custom uses the connection's custom size. FullScreen uses the main destination
            // screen and leaves the size unchanged if there is none. CurrentScreenSize uses the
            // main window's monitor. Any unlisted value uses the connection's RDP screen width and
            // height.
            switch (size)
            {
                case ScreenSize.Custom:
                    configuration.Width = connection.RDP.CustomWidth;
                    configuration.Height = connection.RDP.CustomHeight;
                    break;
                case ScreenSize.FullScreen:
                    var screen = Kernel.ScreenHelperService.GetMainDestinationScreen();
                    if (screen != null)
                    {
                        configuration.Width = (int)screen.Bounds.Width;
                        configuration.Height = (int)screen.Bounds.Height;
                    }
                    break;
                case ScreenSize.CurrentScreenSize:
                    var display = GetDisplaySize();
                    configuration.Width = display.Width;
                    configuration.Height = display.Height;
                    break;
                // A connection Default defers once to the option's display size. If the option is
                // also Default, the work-area flag is set. For example, connection Default with
                // option CurrentScreenSize gives the monitor size.
                case ScreenSize.Default:
                    if (isDefault)
                    {
                        isCurrentWorkArea = true;
                        return;
                    }

                    ResolveScreenSize(configuration, OptionManager.Options.RDPDisplaySize, true);
                    break;
                case ScreenSize.CurrentWorkAreaSize:
                    // Width and height stay unset here; Connect fills them from the renderer
                    // allocation.
                    isCurrentWorkArea = true;
                    break;
                default:
                    configuration.Width = connection.RdpScreenWidth;
                    configuration.Height = connection.RdpScreenHeight;
                    break;
            }
        }

        private byte GetMouseButtonMask(uint button)
        {
            var mask = 0;

            switch (button)
            {
                case 1:
                    mask = 1;
                    break;
                case 2:
                    mask = 2;
                    break;
                case 3:
                    mask = 3;
                    break;
                case 4:
                    mask = 8;
                    break;
                case 5:
                    mask = 16;
                    break;
            }

            return (byte)mask;
        }

        /// <summary>
        /// Order matters: sizing runs first and resolves a Default mode, the SessionView is then
        /// created from the resolved mode, and the screen size is resolved last. Each Setup call
        /// replaces SessionView.
        /// </summary>
        private void ResolveScreenSettings(RDPConfiguration configuration)
        {
            ResolveScreenSizing(configuration, configuration.ScreenSizingMode, false);
            
            SessionView = new SessionView(RendererType.Cairo, configuration.ScreenSizingMode == RDPScreenSizingMode.SmartSizingOriginalRatio ? DisplayStyle.Scale : DisplayStyle.Scrollbar);

            ResolveScreenSize(configuration, configuration.ScreenSize, false);
        }

        /// <summary>
        /// Sets the public sizing flags from the mode. These flags are only ever set true here, so
        /// a flag set by an earlier Setup stays set. A connection Default defers once to the
        /// option; an option that is also Default resolves to SmartSizingOriginalRatio.
        /// </summary>
        private void ResolveScreenSizing(RDPConfiguration configuration, RDPScreenSizingMode mode, bool isDefault)
        {
            switch (mode)
            {
                case RDPScreenSizingMode.Smart:
                    configuration.ScreenSizingMode = mode;
                    // Smart resolution applies only when the screen size is Default as configured,
                    // because ResolveScreenSize has not run yet.
                    SmartResolution = configuration.ScreenSize == ScreenSize.Default;
                    SmartReconnectActivated = true;
                    break;
                case RDPScreenSizingMode.SmartSizing:
                    configuration.ScreenSizingMode = mode;
                    SmartResolution = false;
                    SmartSizingActivated = true;
                    configuration.SmartSizing = true;
                    break;
                case RDPScreenSizingMode.SmartSizingOriginalRatio:
                    configuration.ScreenSizingMode = mode;
                    SmartResolution = false;
                    break;
                case RDPScreenSizingMode.DynamicResolution:
                    configuration.ScreenSizingMode = mode;
                    DynamicResolution = true;
                    SmartSizingActivated = false;
                    SmartResolution = false;
                    break;
                case RDPScreenSizingMode.Default:
                    if (isDefault)
                    {
                        configuration.ScreenSizingMode = RDPScreenSizingMode.SmartSizingOriginalRatio;
                        SmartResolution = false;
                        break;
                    }

                    ResolveScreenSizing(configuration, OptionManager.Options.RDPScreenSizingMode, true);
                    break;
            }
        }

        /// <summary>
        /// Ignored without a running session. Widget coordinates are truncated to integers and
        /// mapped to remote desktop coordinates by SessionView, so scaled or scrolled views click
        /// the right remote pixel.
        /// </summary>
        private void SendMouseInput(int flags, double x, double y)
        {
            if (session == null || !session.IsRunning)
            {
                return;
            }

            var cords = SessionView.ScaleInput((int)x, (int)y);
            var xPos = cords.Item1;
            var yPos = cords.Item2;

            session.SendMouseInput(flags, xPos, yPos);
        }

        /// <summary>
        /// Like SendKeyWithModifier, but the modifier always carries the extended flag and there is
        /// a 10 ms pause while the key is held. Exceptions are swallowed.
        /// </summary>
        private void SendModifiedKey(uint modifier, uint key)
        {
            try
            {
                session.SendKeyboardInput(modifier, RDPConstants.KBD_FLAGS_DOWN | RDPConstants.KBD_FLAGS_EXTENDED);
                session.SendKeyboardInput(key, RDPConstants.KBD_FLAGS_DOWN);
                Thread.Sleep(10);
                session.SendKeyboardInput(key, RDPConstants.KBD_FLAGS_RELEASE);
                session.SendKeyboardInput(modifier, RDPConstants.KBD_FLAGS_RELEASE | RDPConstants.KBD_FLAGS_EXTENDED);
            }
            catch
            {
            }
        }

        private void ServerClipboardChanged(string text)
        {
            // Unlike ClipboardUpdated, this does not check that the session is running.
            if (session == null || !Configuration.RedirectClipboard)
            {
                return;
            }

            // The flag is set before SetText so that the local listener call triggered by SetText
            // is skipped and the text is not echoed back to the server.
            ignoreClipboardUpdate = true;
            ClipboardManager.SetText(text);
        }
    }
}
