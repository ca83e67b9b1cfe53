/*
 * Hosts an RDP client control inside a macOS view, configures it from a saved connection, and
 * drives connect, disconnect and reconnect. Setup must run before Connect: it resolves the screen
 * sizing mode, the server address, the desktop size and the credentials, then pushes every
 * settings group onto the control's interfaces. Frame changes and the end of a live resize feed a
 * 500 ms debounce timer, which reconnects through the UI thread so the remote desktop takes the
 * new size. Disconnect events decide between one automatic retry with CredSSP, an error message,
 * and a delayed tab close. Terminate unhooks the observers and timers once.
 */
using System;
using System.Runtime.InteropServices;
using AppKit;
using Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager
{
    public class EmbeddedRDPViewController : BaseEmbeddedViewController
    {
        #region Fields

        /// <summary>
        /// Debounce timer for smart resolution: each qualifying frame change restarts it, and on
        /// its first elapse it stops itself and resizes by reconnecting.
        /// </summary>
        private readonly System.Timers.Timer _dispatchTimer;
        /// <summary>
        /// Fires every minute and restores ReconnectAttemptCount to its configured value.
        /// </summary>
        private readonly System.Timers.Timer _reconnectAttemptTimer;

        /// <summary>
        /// Effective sizing mode after Setup has resolved Default against the global option.
        /// </summary>
        private RDPScreenSizingMode _screenSizingMode;
        /// <summary>
        /// Set once Terminate has removed the observer and unhooked the timers, so a second
        /// Terminate does not remove them again.
        /// </summary>
        private bool _stopObserve;
        private bool _smartResolution;
        private bool _smartSizing;

        /// <summary>
        /// Makes the CredSSP retry in RdpClient_OnDisconnected happen at most once for this
        /// controller, because no shown code resets it.
        /// </summary>
        private bool _retryWithBlankPassword;

        /// <summary>
        /// True when the remote desktop follows the hosting view; Reconnect then copies the
        /// control's current size into DesktopWidth and DesktopHeight before connecting again.
        /// </summary>
        private bool _containerSize;
        private int _reconnectAttemptCount;
        /// <summary>
        /// True while Reconnect closes and reopens the client, so RdpClient_OnDisconnected ignores
        /// the disconnect that the close itself raises.
        /// </summary>
        private bool _reconnecting;

        #endregion

        #region Constructors

        public EmbeddedRDPViewController(EmbeddedConnectionResult embeddedConnectionResult)
            :
            base(embeddedConnectionResult, null)
        {
            // Falls back to 5 attempts when the result, its connection or its RDP settings are
            // null.
            ReconnectAttemptCount = embeddedConnectionResult?.Connection?.RDP?.AutoReconnectionAttempts ?? 5;

            // Delayed resize construction
            _dispatchTimer = new System.Timers.Timer(500);
            _dispatchTimer.Elapsed += DispatchTimer_Elapsed;

            // 60 000 ms interval; System.Timers.Timer auto-resets by default, so this fires every
            // minute until Terminate stops it.
            _reconnectAttemptTimer = new System.Timers.Timer(1000 * 60);
            _reconnectAttemptTimer.Elapsed += ReconnectAttemptTimer_Elapsed;
            _reconnectAttemptTimer.Start();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Reports true only when a client exists and its Connected value is exactly 1; any
        /// exception thrown by the control is logged and reported as not connected.
        /// </summary>
        public override bool Connected
        {
            get
            {
                try
                {
                    return Client != null && Client.Connected == 1;
                }
                catch (Exception exception)
                {
                    LogManager.LogDebug(exception);
                    return false;
                }
            }
        }

        public override bool IsRDP => true;

        public bool SmartResolution
        {
            get => _smartResolution;
            private set => _smartResolution = value;
        }

        public bool SmartSizing
        {
            get => _smartSizing;
            private set => _smartSizing = value;
        }

        /// <summary>
        /// Returns null in this class, so Connect, Setup and Disconnecting return early unless an
        /// override supplies a control.
        /// </summary>
        protected virtual IRDPClient Client => null;

        protected bool ContainerSize
        {
            get => _containerSize;
            set => _containerSize = value;
        }

        protected virtual System.Timers.Timer LateCloseTimer => null;

        protected int ReconnectAttemptCount
        {
            get => _reconnectAttemptCount;
            set => _reconnectAttemptCount = value;
        }

        protected bool Reconnecting
        {
            get => _reconnecting;
            set => _reconnecting = value;
        }

        #endregion

        #region Methods

        #region Public

        /// <summary>
        /// Returns false without doing anything when no client is present. Only ArgumentException
        /// from the control is handled here, by closing, logging and showing an error; any other
        /// exception reaches the caller, such as the catch in Reconnect.
        /// </summary>
        public override bool Connect()
        {
            if (Client == null)
                return false;

            // Handlers are wired before Connect so the control's first warning or disconnect is
            // already observed.
            SetEvents();

            try
            {
                Client.Connect();
            }
            catch (ArgumentException exception)
            {
                Close();
                LogManager.LogDebug(exception);
                UIManager.ShowErrorMessage(MsgResources.UnableToConnectToTheHost, null);
                return  false;
            }

            Client.Focus();


            KeepAlive();

            return true;
        }

        public override void Disconnecting()
        {
            if (Client == null)
                return;

            CloseClient();
        }

        /// <summary>
        /// Runs on a thread-pool thread, as System.Timers.Timer does. Stopping first turns the
        /// restartable timer into a one-shot, so a burst of frame changes ends in one resize.
        /// Nothing happens when disconnected or in full screen.
        /// </summary>
        private void DispatchTimer_Elapsed(
            object sender, 
            System.Timers.ElapsedEventArgs e)
        {
            _dispatchTimer.Stop();

            if (!Connected)
                return;

            try
            {
                if (!Client.FullScreen)
                    TriggerResizeEvent(true);
            }
            catch (Exception exception)
            {
                // ReSharper disable once CatchAllClause
                LogManager.LogDebug(exception);
            }
        }

        /// <summary>
        /// Resets the budget to the connection's configured attempts, or 5 when none is set, on
        /// every tick of the minute timer.
        /// </summary>
        private void ReconnectAttemptTimer_Elapsed(
            object sender,
            System.Timers.ElapsedEventArgs e)
        {
            ReconnectAttemptCount = Connection?.RDP?.AutoReconnectionAttempts ?? 5;
        }

        /// <summary>
        /// Registers key-value observation of the view's frame; the matching removal is in
        /// Terminate.
        /// </summary>
        public override void LoadView()
        {
            View.AddObserver(this, KeyPathFrame, NSKeyValueObservingOptions.New, IntPtr.Zero);
        }

        /// <summary>
        /// Frame changes that arrive outside a live resize trigger smart resolution here; frame
        /// changes during a live resize are skipped and picked up by the DidEndLiveResize handler
        /// added in Setup. Notifications for other key paths or other objects go to the base class.
        /// </summary>
        public override void ObserveValue(
            NSString keyPath,
            NSObject observed, 
            NSDictionary change, 
            IntPtr context)
        {

            if ((string)keyPath == KeyPathFrame)
            {
                if (observed == View)
                {
                    if (!View.InLiveResize)
                    {
                        if (SmartResolution)
                        {
                            LocalTriggerSmartResolution();
                        }
                    }

                    // Handled frame notifications return here, so they never reach the base
                    // implementation.
                    return;
                }
            }

            base.ObserveValue(keyPath, observed, change, context);
        }

        /// <summary>
        /// Ignores views under 300 points on either side; for example a 280×600 frame does nothing,
        /// while 800×600 restarts the 500 ms debounce.
        /// </summary>
        private void LocalTriggerSmartResolution()
        {
            if (View == null)
                return;

            if (View.Frame.Width < 300 || View.Frame.Height < 300)
                return;

            if (SmartResolution)
            {
                // Stop then Start resets the countdown, so only the last change in a burst fires
                // after a quiet 500 ms.
                _dispatchTimer.Stop();
                _dispatchTimer.Start();
            }
        }

        /// <summary>
        /// Closes the current session and connects again with the same control. Any exception on
        /// the way is logged, reported as a reconnect failure, and closes the view.
        /// </summary>
        public override void Reconnect()
        {
            try
            {
                base.Reconnect();

                // Set before CloseClient so the disconnect event raised by that close is ignored
                // rather than shown as an error or closing the tab.
                Reconnecting = true;
                try
                {
                    CloseClient();

                    // In container mode the desktop resolution is refreshed from the control's
                    // size at reconnect time; this is how a resize of the hosting view reaches the
                    // remote session.
                    if (ContainerSize)
                    {
                        Client.DesktopWidth = (int)Client.Size.Width;
                        Client.DesktopHeight = (int)Client.Size.Height;
                    }

                    Connect();
                }
                finally
                {
                    // Cleared in finally so a failing Connect cannot leave disconnect handling
                    // switched off.
                    Reconnecting = false;
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
                UIManager.ShowErrorMessage(MsgResources.UnableToReconnect, null);
                Close();
            }
        }

        /// <summary>
        /// Terminate runs only if the base release succeeds; a false from the base is passed
        /// straight back.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
                return false;

            Terminate();
            return true;
        }

        /// <summary>
        /// Returns false and closes the view when there is no client or no RDP settings, or when
        /// the control rejects the server name. Otherwise it returns true after the control holds
        /// the full configuration, ready for Connect.
        /// </summary>
        public override bool Setup(
            Connection connection, 
            OpenConnectionMode openConnectionMode)
        {
            if (Client == null || connection == null || connection.RDP == null)
            {
                Close();
                return false;
            }

            // Live-resize end is the second path into smart resolution, next to the frame
            // observer; Terminate removes this handler.
            View.DidEndLiveResize += TriggerSmartResolution;

            var advancedSettings = Client.AdvancedSettings;
            var advancedSettings2 = Client.AdvancedSettings2;
            var advancedSettings3 = Client.AdvancedSettings3;
            var advancedSettings5 = Client.AdvancedSettings5;
            var advancedSettings6 = Client.AdvancedSettings6;
            var advancedSettings7 = Client.AdvancedSettings7;
            var advancedSettings8 = Client.AdvancedSettings8;
            var advancedSettings9 = Client.AdvancedSettings9;
            var secureSettings = Client.SecuredSettings;
            var secureSettings2 = Client.SecuredSettings2;
            var transportSettings2 = Client.TransportSettings2;

            // Yields -1 when the URL carries no port, and later code applies a port only when it
            // is above zero.
            int port = BusinessHelper.ExtractPort(connection.Url, -1);

            // Full screen is requested either by the connection's screen size or by the way the
            // connection is being opened.
            Client.FullScreen = connection.ScreenSize == 
                ScreenSize.FullScreen || openConnectionMode == OpenConnectionMode.FullScreen;
            Client.ColorDepth = RDPService.GetColorIntValue(connection.ScreenColor);

            Client.FullScreenTitle = connection.Name;

            Client.DesktopScaleFactor = connection.RDP.DesktopScalingLevel;
            Client.DeviceScaleFactor = connection.RDP.DeviceScalingLevel;

            _screenSizingMode = connection.RDP.ScreenSizingMode;

            // Each branch takes the connection's mode, or the global option when the connection
            // says Default. Smart sizing asks for smart resolution only when the size comes from
            // the parent view, so reconnects follow the view size. Aspect-ratio smart sizing sets
            // SmartSizing instead. When no branch matches, _screenSizingMode keeps the
            // connection's own value and both flags keep their earlier values.
            if (connection.RDP.ScreenSizingMode == RDPScreenSizingMode.SmartSizing ||
                (connection.RDP.ScreenSizingMode == RDPScreenSizingMode.Default &&
                 OptionManager.Options.RDPScreenSizingMode == RDPScreenSizingMode.SmartSizing))
            {
                _screenSizingMode = RDPScreenSizingMode.SmartSizing;
                SmartResolution = connection.ScreenSize == ScreenSize.FromParent;
                SmartSizing = false;
            }
            else if (connection.RDP.ScreenSizingMode == RDPScreenSizingMode.SmartSizingAspectRatio ||
                     (connection.RDP.ScreenSizingMode == RDPScreenSizingMode.Default &&
                      OptionManager.Options.RDPScreenSizingMode == RDPScreenSizingMode.SmartSizingAspectRatio))
            {
                _screenSizingMode = RDPScreenSizingMode.SmartSizingAspectRatio;
                SmartResolution =  false;
                SmartSizing = true;
            }
            else if (connection.RDP.ScreenSizingMode == RDPScreenSizingMode.Scale ||
                     (connection.RDP.ScreenSizingMode == RDPScreenSizingMode.Default && 
                      OptionManager.Options.RDPScreenSizingMode == RDPScreenSizingMode.Scale))
            {
                _screenSizingMode = RDPScreenSizingMode.Scale;
                SmartResolution = false;
                SmartSizing = false;
            }
            
            // An empty user name is written as an empty string, so a name set on the control by an
            // earlier Setup is overwritten. The domain below is written only when it is not empty.
            if (!string.IsNullOrEmpty(connection.RDP.UserName))
            {
                Client.UserName = BusinessHelper.ExpandVariables(connection.RDP.UserName);
            }
            else
            {
                Client.UserName = string.Empty;
            }

            if (!string.IsNullOrEmpty(connection.RDP.Domain))
            {
                Client.Domain = BusinessHelper.ExpandVariables(connection.RDP.Domain);
            }

            // The port is removed from the URL before host-name handling; it is applied separately
            // through RDPPort.
            string server = BusinessHelper.TrimPort(connection.Url);

            // Pre-resolution is on when the connection says True, or when it says Default and the
            // global option is on. Addresses that are already IPs are used as they are, and a
            // failed lookup (null) keeps the host name.
            if (connection.RDP.PreResolveHostname == DefaultBoolean.True ||
                connection.RDP.PreResolveHostname == DefaultBoolean.Default &&
                OptionManager.Options.PreResolveHostname)
            {
                if (!PingManager.IsValidIP(server))
                {
                    var ip = PingManager.ResolveHostIP(server);
                    if (ip != null)
                        server = ip.ToString();
                }
            }

            // The formatted address is used both for the control and for the credential targets
            // built later, so stored credentials are looked up under the same string that is
            // connected to.
            var friendServer = BusinessHelper.FormatIPv6(server);

            try
            {
                // The control throws on a server string it rejects; that is turned into a
                // validation message and a quiet close.
                Client.Server = friendServer;
            }
            catch
            {
                UIManager.ShowValidationMessage(String.Format(MsgResources.InvalidHostNameX, friendServer));

                //Cancel connection process silently.
                Close();
                return false;
            }

            // Can show a login prompt and store the result in connection.RDP.Password before
            // SetRdpClientAdvancedSettings reads that password below.
            PrepareCredentials(connection, friendServer);


            // Desktop size by screen size: full screen and FromMonitor use the whole bounds of the
            // target screen, FromWindow uses its working area, Custom uses the custom width and
            // height, FromParent follows the container, and any other size uses the connection's
            // RDP width and height. Aspect-ratio smart sizing also switches on SmartSizing so the
            // remote image scales into the view.
            if (connection.ScreenSize == ScreenSize.FullScreen || openConnectionMode == OpenConnectionMode.FullScreen)
            {
                var screen = ScreenHelperService.GetMainDestinationScreen();
                if (screen != null)
                {
                    // When no destination screen is found, the control's current desktop size is
                    // kept.
                    Client.DesktopWidth = (int)screen.Bounds.Width;
                    Client.DesktopHeight = (int)screen.Bounds.Height;
                }

                if (_screenSizingMode == RDPScreenSizingMode.SmartSizingAspectRatio)
                {
                    advancedSettings2.SmartSizing = true;
                }
            }
            else if (connection.ScreenSize == ScreenSize.Custom)
            {
                Client.DesktopWidth = connection.RDP.CustomWidth;
                Client.DesktopHeight = connection.RDP.CustomHeight;

                if (_screenSizingMode == RDPScreenSizingMode.SmartSizingAspectRatio)
                {
                    advancedSettings2.SmartSizing = true;
                }
            }
            else if (connection.ScreenSize == ScreenSize.FromWindow)
            {
                SetScreenSizeUsingWorkingArea(connection, advancedSettings2);
            }
            else if (connection.ScreenSize == ScreenSize.FromMonitor)
            {
                SetScreenSizeUsingFullScreenArea(connection, advancedSettings2);
            }
            else if (connection.ScreenSize != ScreenSize.FromParent)
            {
                Client.DesktopWidth = connection.RdpScreenWidth;
                Client.DesktopHeight = connection.RdpScreenHeight;

                if (_screenSizingMode == RDPScreenSizingMode.SmartSizingAspectRatio)
                {
                    advancedSettings2.SmartSizing = true;
                }
            }
            else
            {
                // Here ScreenSize is FromParent, so the inner else runs and ContainerSize is set.
                // All of this is skipped when the control exposes no advancedSettings2.
                if (advancedSettings2 != null)
                {
                    if (connection.ScreenSize != ScreenSize.FromParent && _screenSizingMode != RDPScreenSizingMode.SmartSizing && _screenSizingMode != RDPScreenSizingMode.SmartSizingAspectRatio && _screenSizingMode != RDPScreenSizingMode.Scale)
                    {
                        var screen = ScreenHelperService.GetMainDestinationScreen();
                        if (screen != null)
                        {
                            Client.DesktopWidth = (int)screen.WorkingArea.Width;
                            Client.DesktopHeight = (int)screen.WorkingArea.Height;
                        }
                    }
                    else
                    {
                        _containerSize = true;
                    }
                    if (_screenSizingMode == RDPScreenSizingMode.SmartSizingAspectRatio)
                    {
                        advancedSettings2.SmartSizing = true;
                    }
                }
            }

            // Each helper gets the interface fetched above and returns early when it is null, so
            // an older control just keeps its defaults for that group.
            SetTscAdvancedSettings(connection, advancedSettings);
            SetRdpClientAdvancedSettings(connection, openConnectionMode, friendServer, advancedSettings2, port);
            SetRdpClientAdvancedSettings2(connection, openConnectionMode, advancedSettings3);
            SetRdpClientAdvancedSettings4(connection, advancedSettings5);
            SetRdpClientAdvancedSettings5(connection, openConnectionMode, advancedSettings6);
            SetRdpClientAdvancedSettings6(connection, openConnectionMode, advancedSettings7);
            SetRdpClientAdvancedSettings7(connection, advancedSettings8);
            SetRdpClientAdvancedSettings8(connection, advancedSettings9);
            SetTscSecureSettings(connection, secureSettings);
            SetRdpClientSecuredSettings(connection, secureSettings2);
            SetRdpClientTransportSettings2(connection, transportSettings2);
            UpdateConnectionBarText(connection);
            // Runs after the port and security settings above have been applied, so its Hyper-V
            // values are written after theirs.
            SetRdpHyperV(connection, advancedSettings8, port);

            ViewOnly(false);

            return true;
        }

        /// <summary>
        /// Target of DidEndLiveResize; it shares the debounce path with the frame observer.
        /// </summary>
        private void TriggerSmartResolution()
        {
            if (SmartResolution)
            {
                LocalTriggerSmartResolution();
            }
        }

        private void UpdateConnectionBarText(Connection connection)
        {
            // The connection bar caption is set only when the control exposes the non-scriptable
            // interface; otherwise it is left unchanged.
            var ocx = Client.GetOcx() as IMsRdpClientNonScriptable3;
            if (ocx != null)
            {
                ocx.ConnectionBarText = connection.Name;
            }
        }

        /// <summary>
        /// Resizing is done by a full reconnect on the UI thread, because the timer that calls this
        /// runs on another thread. It returns true once the reconnect has been dispatched; an
        /// exception is logged on the UI thread and false is returned.
        /// </summary>
        private bool TriggerResizeEvent(bool autoActivateFullScreen)
        {
            if (!Connected)
                return false;

            try
            {
                UIService.Invoke(
                    () =>
                    {
                        Reconnect();
                    });

                return true;    
            }
            catch (Exception ex)
            {
                UIService.Invoke(
                    () =>
                    {
                        LogManager.LogDebug(ex);
                    });
            }

            return false;
        }

        /// <summary>
        /// Uses the full bounds of the target screen, menu and dock areas included. SmartSizing is
        /// always written here, true only for aspect-ratio sizing.
        /// </summary>
        private void SetScreenSizeUsingFullScreenArea(Connection connection, IMsRdpClientAdvancedSettings advansedSetting2)
        {
            var screen = ScreenHelperService.GetMainDestinationScreen();
            if (screen != null)
            {
                Client.DesktopWidth = (int)screen.Bounds.Width;
                Client.DesktopHeight = (int)screen.Bounds.Height;
            }

            advansedSetting2.SmartSizing = _screenSizingMode == RDPScreenSizingMode.SmartSizingAspectRatio;
        }

        /// <summary>
        /// The width is the working-area width. For a docked connection with window-chrome
        /// accommodation, the height loses 22 points, and 25 more when tabs are shown; for example
        /// a 900-point working area gives 900 − 22 − 25 = 853. Undocked windows keep the full
        /// working-area height.
        /// </summary>
        private void SetScreenSizeUsingWorkingArea(Connection connection, IMsRdpClientAdvancedSettings advansedSetting2)
        {
            var screen = ScreenHelperService.GetMainDestinationScreen();
            if (screen != null)
            {
                Client.DesktopWidth = (int)screen.WorkingArea.Width;
                int workingheight = (int)screen.WorkingArea.Height;
                if (!connection.Undocked)
                {
                    if (connection.RDP.AccomodateWindowChromeMac)
                    {
                        workingheight = workingheight - 22;

                        if (OptionManager.Options.ShowTabsOnUndockedWindows)
                            workingheight = workingheight - 25;
                    }
                }
                Client.DesktopHeight = workingheight;
            }

            advansedSetting2.SmartSizing = _screenSizingMode == RDPScreenSizingMode.SmartSizingAspectRatio;
        }

        /// <summary>
        /// The cleanup is guarded by _stopObserve, so repeated calls only unhook once;
        /// base.Terminate runs on every call.
        /// </summary>
        public override void Terminate()
        {
            if (!_stopObserve)
            {
                View.RemoveObserver(this, KeyPathFrame, IntPtr.Zero);
                View.DidEndLiveResize -= TriggerSmartResolution;

                if (_reconnectAttemptTimer != null)
                {
                    _reconnectAttemptTimer.Stop();
                    _reconnectAttemptTimer.Elapsed -= ReconnectAttemptTimer_Elapsed;
                }
                if (_dispatchTimer != null)
                {
                    _dispatchTimer.Stop();
                    _dispatchTimer.Elapsed -= DispatchTimer_Elapsed;
                }

                _stopObserve = true;
            }
            base.Terminate();
        }

        /// <summary>
        /// Flips the control's own full-screen flag; it does nothing when there is no client.
        /// </summary>
        public void ToggleFullscreen()
        {
            if (Client == null)
                return;

            Client.FullScreen = !Client.FullScreen;
        }

        public void ViewOnly(bool value)
        {
        }

        #endregion

        #region Protected

        /// <summary>
        /// True when the connection is marked as a console session or is being opened in Console or
        /// SwitchToExistingConsole mode; the same answer feeds several console settings.
        /// </summary>
        protected static bool ConnectToAdministerServer(Connection connection, OpenConnectionMode openConnectionMode)
        {
            if (connection.Console || 
                openConnectionMode == OpenConnectionMode.Console || 
                openConnectionMode == OpenConnectionMode.SwitchToExistingConsole)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each option adds a separate bit, so the sum works like a bitwise OR. For example,
        /// DisableWallpaper plus DisableThemes gives 1 + 8 = 9, and adding FontSmoothing makes it
        /// 137.
        /// </summary>
        protected static int GetPerformanceFlags(Connection connection)
        {
            int flags = 0;

            if (connection.DisableCursorSetting)
                flags += 64;
            if (connection.DisableFullWindowDrag)
                flags += 2;
            if (connection.DisableMenuAnims)
                flags += 4;
            if (connection.DisableThemes)
                flags += 8;
            if (connection.DisableWallpaper)
                flags += 1;
            if (connection.DesktopComposition)
                flags += 256;
            if (connection.FontSmoothing)
                flags += 128;

            return flags;
        }

        /// <summary>
        /// Logs off or disconnects, then waits for the control to report no connection. COM
        /// failures from a control that is already torn down are swallowed so that closing still
        /// completes.
        /// </summary>
        protected virtual void CloseClient()
        {
            try
            {
                if (Client.Connected != 0)
                {
                    // && binds tighter than ||, so this reads (global option on and connection
                    // setting Default) or connection setting True. For example, with the global
                    // option on and the connection set to False, the session is disconnected
                    // instead of logged off.
                    if (OptionManager.Options.RDPLogOffWhenDisconnecting && Connection.RDP.RDPLogOffWhenDisconnecting == DefaultBoolean.Default ||
                        Connection.RDP.RDPLogOffWhenDisconnecting == DefaultBoolean.True)
                    {
                        LogOffManager.LogOffConnection(Connection);
                    }
                    else
                    {
                        Client.Disconnect();
                    }
                }

                int connected;
                // Polls on the calling thread until Connected is no longer positive, so the method
                // returns only after the control has left the connected state.
                do
                {
                    connected = Client.Connected;
                } while (connected > 0);

            }
            catch (AccessViolationException)
            {

            }
            catch (InvalidComObjectException)
            {

            }
            catch (COMException)
            {
            }
        }

        protected void KeepAlive()
        {

        }

        /// <summary>
        /// Acts only when a user name is set and no password is stored with the connection. It
        /// builds the credential target for the server and reads the stored credential. If a stored
        /// password exists, or the connection prompts anyway, nothing changes. Otherwise the login
        /// dialog is shown and its password is saved into the connection for later use. It returns
        /// true on every path.
        /// </summary>
        protected bool PrepareCredentials(Connection connection, string server)
        {
               
            if (!string.IsNullOrEmpty(connection.RDP.UserName) && string.IsNullOrEmpty(connection.RDP.Password))
            {
                var service = new Services.RDPService();
                var credentialTarget = service.BuildCredentialTarget(server);

                var credentialService = new Services.CredentialService();
                
                string userName;
                string password;
                credentialService.Read(credentialTarget, out userName, out password);

                if (!string.IsNullOrEmpty(password) || connection.PromptCredentials)
                {
                    return true;
                }
                else
                {
                    var result = UIService.ShowUserLogin(connection.RDP.Password);
                    connection.RDP.Password = result.Password;
                }
            }

            return true;
        }

        /// <summary>
        /// A disconnect caused by Reconnect's own close is ignored. Otherwise this may retry once
        /// with CredSSP, shows the control's error text for most reasons, logs when debugging, can
        /// start the delayed tab close, and refreshes the main form's control states.
        /// </summary>
        protected virtual void RdpClient_OnDisconnected(object sender, IMsTscAxEvents_OnDisconnectedEvent e)
        {
            if (Reconnecting)
                return;

            // For these two reasons, when CredSSP is off and no retry has happened yet, CredSSP is
            // switched on and the connection is retried once. The return skips the error message
            // and the tab close for the first failure.
            if ((e.discReason == 2825 || e.discReason == 1033))
            {
                if (!_retryWithBlankPassword)
                {
                    if (!Client.AdvancedSettings7.EnableCredSspSupport)
                    {
                        Client.AdvancedSettings7.EnableCredSspSupport = true;
                        _retryWithBlankPassword = true;

                        Connect();

                        return;   
                    }
                }
            }

            switch(e.discReason)
            {
                // Reasons 1 to 3 produce no message; every other reason shows the control's
                // description when it has one and the option does not suppress it.
                case 1:
                case 2:
                case 3:
                    break;
                default:
                    var errorMessage = Client.GetErrorDescription((uint)e.discReason, (uint)Client.ExtendedDisconnectReason);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        if (!OptionManager.Options.DisableEmbeddedRDPErrorMessage)
                        {
                            UIManager.ShowErrorMessage(errorMessage);
                        }
                    }
                    break;
            }

            if (OptionManager.Options.DebugLevel > 0)
                LogManager.LogInfo("RDP Disconnect reason = " + e.discReason + " Extended code = " + Client.ExtendedDisconnectReason);

            // The tab is closed through the late-close timer rather than here inside the
            // disconnect event.
            if (OptionManager.Options.AutoCloseTabOnDisconnect)
            {
                LateCloseTimer.Enabled = true;
            }

            ((IMainForm)UIManager.FrmMain).SetControlStates();
        }

        /// <summary>
        /// Fatal errors are only logged silently; no message is shown and no close is started here.
        /// </summary>
        protected virtual void RdpClient_OnFatalError(object sender, IMsTscAxEvents_OnFatalErrorEvent e)
        {
            LogManager.LogSilentError(@"RDP connection failed.  Error code = " + e.errorCode);
        }

        protected void RdpClient_OnWarning(object sender, IMsTscAxEvents_OnWarningEvent e)
        {
            LogManager.LogInfo("RDP warning code = " + e.warningCode);
        }

        /// <summary>
        /// Removing before adding keeps exactly one subscription per handler, even though Connect
        /// calls this on every connect and reconnect.
        /// </summary>
        protected virtual void SetEvents()
        {
            Client.OnWarning -= RdpClient_OnWarning;
            Client.OnDisconnected -= RdpClient_OnDisconnected;
            Client.OnFatalError -= RdpClient_OnFatalError;

            Client.OnWarning += RdpClient_OnWarning;
            Client.OnDisconnected += RdpClient_OnDisconnected;
            Client.OnFatalError += RdpClient_OnFatalError;
        }

        /// <summary>
        /// Applies the base advanced settings group. A load-balance string built from the role name
        /// and instance ID takes priority over an explicit LoadBalanceInfo.
        /// </summary>
        protected void SetRdpClientAdvancedSettings(Connection connection, OpenConnectionMode openConnectionMode, string server, IMsRdpClientAdvancedSettings rdpClientAdvancedSettings, int port)
        {
            if (rdpClientAdvancedSettings == null)
                return;

            if (!string.IsNullOrEmpty(connection.RDP.AzureRoleName))
            {
                rdpClientAdvancedSettings.LoadBalanceInfo =
                    $"<LBINFO>tsv://{connection.RDP.AzureRoleName}.{connection.RDP.AzureInstanceID}.tsv";
            }
            else if (!string.IsNullOrEmpty(connection.RDP.LoadBalanceInfo))
            {
                rdpClientAdvancedSettings.LoadBalanceInfo = connection.RDP.LoadBalanceInfo;
            }

            // 1 enables background input and -1 is written otherwise; both values go straight to
            // the control.
            if (connection.RDP.AllowBackgroundInput)
            {
                rdpClientAdvancedSettings.allowBackgroundInput = 1;
            }
            else
            {
                rdpClientAdvancedSettings.allowBackgroundInput = -1;
            }


            rdpClientAdvancedSettings.DisplayConnectionBar = connection.DisplayConnectionBar;
            rdpClientAdvancedSettings.PinConnectionBar = connection.RDP.BarPinned;

            // 100 and non-positive values leave the control's own value; for example 50 is
            // applied, while 0 or 100 are not.
            if (connection.RDP.MinInputSendInterval != 100)
            {
                if (connection.RDP.MinInputSendInterval > 0)
                {
                    rdpClientAdvancedSettings.minInputSendInterval = connection.RDP.MinInputSendInterval;
                }
            }

            // The connection's layout is used first, then the global option; when both are empty
            // the control keeps its default.
            var keyboardLayout = connection.RDP.KeyboardLayoutStr;
            if (string.IsNullOrEmpty(keyboardLayout))
            {
                keyboardLayout = OptionManager.Options.RDPKeyboardLayout;
            }
            if (!string.IsNullOrEmpty(keyboardLayout))
            {
                rdpClientAdvancedSettings.KeyBoardLayoutStr = keyboardLayout;
            }

            // Stored in seconds and sent in milliseconds, applied only above 10; for example 30
            // becomes 30000, while 10 leaves the control's value.
            if (connection.RDP.KeepAliveInterval > 10)
            {
                rdpClientAdvancedSettings.keepAliveInterval = connection.RDP.KeepAliveInterval*1000;
            }

            if (connection.RDP.MinutesToIdleTimeout > 0)
            {
                rdpClientAdvancedSettings.MinutesToIdleTimeout = connection.RDP.MinutesToIdleTimeout;
            }

            // In NoControl mode the console flag is left as the control has it.
            if (openConnectionMode != OpenConnectionMode.NoControl)
            {
                rdpClientAdvancedSettings.ConnectToServerConsole =
                    ConnectToAdministerServer(connection, openConnectionMode);
            }
            rdpClientAdvancedSettings.PerformanceFlags = GetPerformanceFlags(connection);

            // The connection's password is used unless the connection prompts for credentials, and
            // never in NetworkDiscovery or the two SwitchToExisting modes. Without a password, the
            // stored credential for the server is read and an empty string is sent when none is
            // found, so the password is always written.
            if (!string.IsNullOrEmpty(connection.RDP.Password) &&
                openConnectionMode != OpenConnectionMode.NetworkDiscovery &&
                openConnectionMode != OpenConnectionMode.SwitchToExistingConsole &&
                openConnectionMode != OpenConnectionMode.SwitchToExistingControl)
            {
                if (!connection.PromptCredentials)
                {
                    rdpClientAdvancedSettings.ClearTextPassword = connection.RDP.Password;
                }
            }
            else if (openConnectionMode != OpenConnectionMode.NetworkDiscovery && 
                openConnectionMode != OpenConnectionMode.SwitchToExistingConsole &&
                     openConnectionMode != OpenConnectionMode.SwitchToExistingControl)
            {
                if (!connection.PromptCredentials)
                {
                    var credentialTarget = RDPService.BuildCredentialTarget(server);

                    string userName;
                    string password;
                    CredentialService.Read(credentialTarget, out userName, out password);
                    
                    rdpClientAdvancedSettings.ClearTextPassword = (password ?? "") ;
                }
            }

            // Only a port taken from the URL is applied; -1 from ExtractPort keeps the control's
            // default.
            if (port > 0)
            {
                rdpClientAdvancedSettings.RDPPort = port;
            }

            // Add-ons are loaded only when the connection explicitly says True; Default does not
            // load them.
            if (connection.RDP.LoadAddOnsMode == DefaultBoolean.True)
            {
                var rdpPluginDlls = RDPService.GetRdpPluginDlls();
                if (!string.IsNullOrEmpty(rdpPluginDlls))
                {
                    rdpClientAdvancedSettings.PluginDlls = rdpPluginDlls;
                }
            }

            rdpClientAdvancedSettings.BitmapPersistence = connection.DisableBitmapCache ? 0 : 1;
        }

        /// <summary>
        /// Auto-reconnect inside the control is turned off, so reconnects happen only through this
        /// controller's Reconnect.
        /// </summary>
        protected void SetRdpClientAdvancedSettings2(Connection connection, OpenConnectionMode openConnectionMode, IMsRdpClientAdvancedSettings2 rdpClientAdvancedSettings2)
        {
            if (rdpClientAdvancedSettings2 == null)
                return;

            rdpClientAdvancedSettings2.EnableAutoReconnect = false;
        }

        protected void SetRdpClientAdvancedSettings4(Connection connection, IMsRdpClientAdvancedSettings4 rdpClientAdvancedSettings4)
        {
            if (rdpClientAdvancedSettings4 == null)
                return;

            // The connection's enum is mapped to the integer level the control expects.
            rdpClientAdvancedSettings4.AuthenticationLevel =
                RDPService.GetAuthentificationLevelIntValue(connection.AuthentificationLevel);
        }

        /// <summary>
        /// Redirection flags are copied directly from the connection, while drives go through
        /// SetRedirectDrives so a specific list of drives can be chosen.
        /// </summary>
        protected void SetRdpClientAdvancedSettings5(Connection connection, OpenConnectionMode openConnectionMode, IMsRdpClientAdvancedSettings5 rdpClientAdvancedSettings5)
        {
            if (rdpClientAdvancedSettings5 == null)
                return;

            rdpClientAdvancedSettings5.RedirectDevices = connection.UsesDevices;
            rdpClientAdvancedSettings5.RedirectClipboard = connection.UsesClipboard;
            rdpClientAdvancedSettings5.RedirectSmartCards = connection.UsesSmartDevices;

            SetRedirectDrives(connection, rdpClientAdvancedSettings5);

            rdpClientAdvancedSettings5.RedirectPorts = connection.UsesSerialPorts;
            rdpClientAdvancedSettings5.RedirectPrinters = connection.UsesPrinters;

            if (openConnectionMode != OpenConnectionMode.NoControl)
            {
                rdpClientAdvancedSettings5.ConnectToServerConsole =
                    ConnectToAdministerServer(connection, openConnectionMode);
            }
        }

        /// <summary>
        /// Both console flags come from ConnectToAdministerServer, and the debug line is logged for
        /// every mode except NoControl. The CredSSP and TLS flags are written in every mode.
        /// </summary>
        protected void SetRdpClientAdvancedSettings6(Connection connection, OpenConnectionMode openConnectionMode, IMsRdpClientAdvancedSettings6 rdpClientAdvancedSettings6)
        {
            if (rdpClientAdvancedSettings6 == null)
                return;

            if (openConnectionMode != OpenConnectionMode.NoControl)
            {
                rdpClientAdvancedSettings6.ConnectToServerConsole =
                    ConnectToAdministerServer(connection, openConnectionMode);

                // ReSharper disable once InconsistentNaming
                rdpClientAdvancedSettings6.ConnectToAdministerServer =
                    ConnectToAdministerServer(connection, openConnectionMode);

                LogManager.LogDebug("Connect to Server console");
            }

            rdpClientAdvancedSettings6.EnableCredSspSupport = connection.RDP.NetworkLevelAuthentication;
            rdpClientAdvancedSettings6.EnableTlsSecurity = connection.RDP.TlsSecurity;

        }

        protected void SetRdpClientAdvancedSettings7(Connection connection, IMsRdpClientAdvancedSettings7 rdpClientAdvancedSettings7)
        {
            if (rdpClientAdvancedSettings7 == null)
                return;

            // None leaves the control's network type unchanged; other values are passed as their
            // numeric enum values.
            if (connection.RDP.ConnectionType != RDPNetworkConnectionType.None)
            {
                rdpClientAdvancedSettings7.NetworkConnectionType = (uint)connection.RDP.ConnectionType;
            }

            rdpClientAdvancedSettings7.RedirectDirectX = connection.RDP.RedirectDirectX;
            rdpClientAdvancedSettings7.AudioCaptureRedirectionMode = connection.RDP.AudioCaptureRedirectionMode;
            rdpClientAdvancedSettings7.AudioQualityMode = (uint) connection.RDP.AudioQualityMode;
            rdpClientAdvancedSettings7.EnableSuperPan = connection.RDP.MultiMonitors;

            rdpClientAdvancedSettings7.VideoPlaybackMode = (uint)connection.RDP.VideoPlaybackMode;
        }

        protected void SetRdpClientAdvancedSettings8(Connection connection, IMsRdpClientAdvancedSettings8 rdpClientAdvancedSettings8)
        {
            if (rdpClientAdvancedSettings8 == null)
                return;

            rdpClientAdvancedSettings8.BandwidthDetection = connection.RDP.BandWidthAutoDetect;

            // A per-connection DefaultClient falls back to the global default before it is mapped
            // to the protocol spec.
            var clientSpec = connection.RDP.ClientSpec;
            if (clientSpec == RDPClientSpec.DefaultClient)
                clientSpec = OptionManager.Options.DefaultRDPClientSpec;

            rdpClientAdvancedSettings8.ClientProtocolSpec = RDPService.ToClientProtocolSpec(clientSpec);
        }

        /// <summary>
        /// Audio redirection and keyboard hook are mapped from the connection's enums to the
        /// integers the control uses.
        /// </summary>
        protected void SetRdpClientSecuredSettings(Connection connection, IMsRdpClientSecuredSettings rdpClientSecuredSettings)
        {
            if (rdpClientSecuredSettings != null)
            {
                rdpClientSecuredSettings.AudioRedirectionMode = RDPService.GetSoundHookIntValue(connection.SoundHook);
                rdpClientSecuredSettings.KeyboardHookMode = RDPService.GetKeyboardHookIntValue(connection.KeyboardHook);
            }
        }

        /// <summary>
        /// Configures the gateway. A NotImplementedException from the control is swallowed, which
        /// leaves any gateway settings written before the throw in place and skips the rest.
        /// </summary>
        protected virtual void SetRdpClientTransportSettings2(Connection connection, IMsRdpClientTransportSettings2 rdpClientTransportSettings2)
        {
            if (rdpClientTransportSettings2 != null)
            {
                try
                {
                    rdpClientTransportSettings2.GatewayCredsSource = (uint) connection.RDP.GatewayCredentialsSource;
                    rdpClientTransportSettings2.GatewayProfileUsageMethod =
                        (uint) connection.RDP.GatewayProfileUsageMethod;

                    if (!String.IsNullOrEmpty(connection.RDP.GatewayHostname))
                    {
                        rdpClientTransportSettings2.GatewayHostname = connection.RDP.GatewayHostname;

                        // With a single prompt for credentials, the session's user, domain and
                        // password are reused for the gateway, and the same credential is saved
                        // under the gateway host name so later sessions find it.
                        if (connection.RDP.PromptCredentialOnce)
                        {
                            var userName = VariableManager.ExpandVariables(connection.RDP.UserName);
                            var domain = VariableManager.ExpandVariables(connection.RDP.Domain);
                            var password = connection.RDP.Password.NullToEmpty();

                            rdpClientTransportSettings2.GatewayUsername = userName;
                            rdpClientTransportSettings2.GatewayDomain = domain;
                            rdpClientTransportSettings2.GatewayPassword = password;

                            InsertRDPGatewayPasswordInWindowsVault(connection.RDP.GatewayHostname,
                                DomainManager.GetUserFullName(domain, userName), password);
                        }
                        else
                        {
                            // The vault is read only when the connection has no gateway password
                            // and the option is on, and its result is used only when both user
                            // name and password are non-empty. The else branch also runs when the
                            // option is off, writing the gateway user and domain with the empty
                            // password.
                            if (String.IsNullOrEmpty(connection.RDP.GatewayPassword) &&
                                OptionManager.Options.FindRDPGatewayInWindowsVault)
                            {
                                string sUsername;
                                string spassword;
                                if (CredentialService.Read(connection.RDP.GatewayHostname, out sUsername,
                                        out spassword))
                                {
                                    if (!String.IsNullOrEmpty(sUsername) && !String.IsNullOrEmpty(spassword))
                                    {
                                        rdpClientTransportSettings2.GatewayUsername = sUsername;
                                        rdpClientTransportSettings2.GatewayPassword = spassword;
                                    }
                                }
                            }
                            else
                            {
                                rdpClientTransportSettings2.GatewayUsername =
                                    VariableManager.ExpandVariables(connection.RDP.GatewayUserName);
                                rdpClientTransportSettings2.GatewayDomain =
                                    VariableManager.ExpandVariables(connection.RDP.GatewayDomain);
                                rdpClientTransportSettings2.GatewayPassword = connection.RDP.GatewayPassword;
                            }
                        }
                    }

                    rdpClientTransportSettings2.GatewayUsageMethod = (uint)connection.RDP.GatewayUsageMethod;

                    // Credential sharing is 1 with a single prompt and 0 otherwise; it is written
                    // even when no gateway host is set.
                    if (connection.RDP.PromptCredentialOnce)
                    {
                        rdpClientTransportSettings2.GatewayCredSharing = 1;
                    }
                    else
                    {
                        rdpClientTransportSettings2.GatewayCredSharing = 0;
                    }
                }

                catch (NotImplementedException)
                {
                }
            }
        }

        /// <summary>
        /// Takes effect only when a Hyper-V instance ID is set: a default port when the URL had
        /// none, VM connect mode, a preconnection blob, CredSSP on and security-layer negotiation
        /// off. For example, instance ID "abc" with enhanced session gives the blob
        /// "abc&amp;EnhancedMode=1".
        /// </summary>
        protected void SetRdpHyperV(Connection connection, IMsRdpClientAdvancedSettings7 advancedSettings8, int port)
        {
            if (advancedSettings8 == null)
                return;

            if (!string.IsNullOrEmpty(connection.RDP.HyperVInstanceID))
            {
                // An explicit port from the URL (above zero) is kept.
                if (port <= 0)
                    advancedSettings8.RDPPort = 2179;

                var enhancedSession = connection.RDP.UseEnhancedSessionMode ? "&EnhancedMode=1" : "";
                var str = connection.RDP.HyperVInstanceID.NullToEmpty() + enhancedSession;

                Client.VMConnectMode = true;

                Client.SendPreconnectionPdu = true;
                advancedSettings8.PCB = str;

                advancedSettings8.EnableCredSspSupport = true;
                advancedSettings8.NegotiateSecurityLayer = false;
            }
        }

        /// <summary>
        /// Hard-drive use off disables drive redirection. An empty list, or a first entry equal to
        /// "True" (what true.ToString() gives), redirects all drives. Otherwise each local drive is
        /// enabled if its letter matches any listed entry, and drives that do not match are left in
        /// their current state. COM errors are logged and end the step.
        /// </summary>
        protected virtual void SetRedirectDrives(Connection connection, IMsRdpClientAdvancedSettings5 advancedSettings6)
        {
            try
            {
                if (connection.UsesHardDrives)
                {
                    if (ArrayUtils.IsNullOrEmpty(connection.RDP.RedirectedDrives) ||
                        connection.RDP.RedirectedDrives[0] == true.ToString())
                    {
                        advancedSettings6.RedirectDrives = true;
                    }
                    else
                    {
                        var msTscNonScriptable = Client.GetOcx() as IMsRdpClientNonScriptable3;

                        if (msTscNonScriptable != null)
                        {
                            for (uint i = 0; i < msTscNonScriptable.DriveCollection.DriveCount; i++)
                            {
                                IMsRdpDrive drive = msTscNonScriptable.DriveCollection.DriveByIndex(i);

                                foreach (var selectedDrive in connection.RDP.RedirectedDrives)
                                {
                                    if (SystemUtils.GetDriveLetter(drive.Name) == SystemUtils.GetDriveLetter(selectedDrive))
                                    {
                                        drive.RedirectionState = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without the non-scriptable interface, single drives cannot be
                            // chosen, so all drives are redirected.
                            advancedSettings6.RedirectDrives = true;
                        }
                    }
                }
                else
                {
                    advancedSettings6.RedirectDrives = false;
                }
            }
            catch (COMException ex)
            {
                LogManager.LogDebug(ex);
            }
        }

        /// <summary>
        /// Setup calls SetRdpClientAdvancedSettings after this one, and that method writes
        /// allowBackgroundInput again from the connection through its own interface.
        /// </summary>
        protected void SetTscAdvancedSettings(Connection connection, IMsTscAdvancedSettings tscAdvancedSettings)
        {
            if (tscAdvancedSettings == null)
                return;

            tscAdvancedSettings.Compress = connection.RDP.Compression ? 1 : 0;
            tscAdvancedSettings.allowBackgroundInput = -1;
        }

        protected void SetTscSecureSettings(Connection connection, IMsTscSecuredSettings tscSecuredSettings)
        {
            if (tscSecuredSettings != null)
            {
                // A blank or whitespace shell leaves both the start program and the working
                // directory as they are.
                if (string.IsNullOrWhiteSpace(connection.AlternateShell))
                    return;

                tscSecuredSettings.StartProgram = connection.AlternateShell;
                tscSecuredSettings.WorkDir = connection.ShellWorkingDirectory;
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Stores the gateway credential under the gateway host name with a fixed label; an empty
        /// host name writes nothing.
        /// </summary>
        private static void InsertRDPGatewayPasswordInWindowsVault(string credentialTarget, string username, string password)
        {
            if (string.IsNullOrEmpty(credentialTarget))
                return;

            CredentialService.Write(credentialTarget, username, password, "RDP Gateway");
        }
    }
}
