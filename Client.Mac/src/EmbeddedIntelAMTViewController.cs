/*
 * Hosts an Intel AMT KVM session in an embedded tab, with an EmbeddedARDView acting as the VNC
 * client. Setup points the view straight at the AMT host for the WebSocket redirection type. For
 * any other type it starts an AmtProxy, which is given the AMT credentials, and points the view at
 * the proxy's loopback port with empty credentials. Connect then starts the view, and the view's
 * connected, disconnected and connection-lost events update its status text and the container's
 * processing flag. Disconnecting and a lost connection both stop the proxy, and Release detaches
 * the handlers and frame observer attached in the constructor and LoadView.
 */
using System.Timers;
using AppKit;
using CoreGraphics;
using Daldevel.AMT;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class EmbeddedIntelAMTViewController : BaseEmbeddedViewController, IVNCView
    {
        /// <summary>
        /// One-shot auto-close timer of 5000 ms. It is enabled only after a lost connection when
        /// AutoCloseTabOnDisconnect is on, and its handler disables it again before closing.
        /// </summary>
        private readonly Timer _Timer = new Timer(5000) { Enabled = false };
        /// <summary>
        /// Assigned only in Setup on the non-WebSocket path. Interlocked.Exchange clears it, so
        /// when Disconnecting and the connection-lost handler both run, only one of them gets a
        /// non-null proxy to stop.
        /// </summary>
        private AmtProxy RedirectionProxy;
        /// <summary>
        /// True once Setup has chosen the proxy path; it decides the host, port and credentials
        /// handed to the view and whether the proxy is stopped later.
        /// </summary>
        private bool UseProxy = false;

        /// <summary>
        /// Reading View here makes NSViewController run LoadView, so the EmbeddedARDView exists
        /// before the renderer and event handlers are attached to it.
        /// </summary>
        public EmbeddedIntelAMTViewController(EmbeddedConnectionResult embeddedConnectionResult) : base(embeddedConnectionResult, (string)null)
        {
            _Timer.Elapsed += _Timer_Elapsed;

            View.SetRendererView(GetRenderingEngine(embeddedConnectionResult.Connection));
            View.OnConnected += View_OnConnected;
            View.OnDisconnect += View_OnDisconnect;
            View.PromptForCredentialsEnabled = false;
        }

        public new EmbeddedARDView View
        {
            get
            {
                // An 'as' cast, so this yields null if the base view is not an EmbeddedARDView.
                return base.View as EmbeddedARDView;
            }
            set
            {
                base.View = value;
            }
        }

        public override void Disconnecting()
        {
            base.Disconnecting();

            // The proxy is stopped before the view is told to disconnect; the base class is
            // notified first.
            if (UseProxy)
            {
                AmtProxy proxy = System.Threading.Interlocked.Exchange(ref RedirectionProxy, null);
                if (proxy != null)
                {
                    proxy.Stop();
                }
            }

            View.Disconnecting();
        }

        public override void LoadView()
        {
            View = new EmbeddedARDView();
            View.BackgroundColour = Client.ColorConstants.DefaultBackground;
            View.Text = Strings.EmbeddedView_ConnectingTo.ToNSString();
            View.PreventDrawingWithSubViews = false;

            View.OnConnectionLost += View_OnConnectionLost;

            // Frame changes are observed so ObserveValue can resize the control; the matching
            // RemoveObserver is in Release.
            View.AddObserver(this, Client.Controls.ManagedConstants.Frame, NSKeyValueObservingOptions.New, System.IntPtr.Zero);
        }

        /// <summary>
        /// Starts the session the view was set up for (on the proxy path, through the proxy's loopback port).
        /// </summary>
        public override bool Connect()
        {
            return View.Connect();
        }

        public void PasteToDistantClipboard()
        {
            View.PasteToDistantClipboard();
        }

        public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, nint context)
        {
            // Only frame changes of this controller's own view trigger a resize; every other
            // notification goes to the base class.
            if ((string)keyPath == Client.Controls.ManagedConstants.Frame && observed == View)
            {
                View.ResizeControl();
            }
            else
            {
                base.ObserveValue(keyPath, observed, change, context);
            }
        }

        /// <summary>
        /// Returns false if the base setup fails or the proxy cannot start, and then the view is
        /// never set up. The proxy must be started before its ProxyPort is read below.
        /// </summary>
        public override bool Setup(Business.Connection connection, OpenConnectionMode openConnectionMode)
        {
            if (!base.Setup(connection, openConnectionMode))
            {
                return false;
            }

            // Example: RFBOverTLS goes through the proxy with encryption on, other non-WebSocket
            // types go through the proxy unencrypted, and WebSocket connects directly to
            // Intel.Host and Intel.Port with the stored username and password.
            if (connection.Intel.RedirectionType != IntelAMTKVMRedirectionType.WebSocket)
            {
                UseProxy = true;

                Daldevel.AMT.AmtConfiguration configuration = new Daldevel.AMT.AmtConfiguration(connection.Intel.Host, connection.Intel.Username, connection.Intel.Password.ToSecureString(), IsConnectionEncrypted(connection.Intel.RedirectionType));

                RedirectionProxy = new AmtProxy(configuration);

                // Proxy log lines are written to the console.
                RedirectionProxy.OnLog += line =>
                {
                    System.Console.WriteLine(line);
                };

                try
                {
                    RedirectionProxy.Start();
                }
                catch (System.Exception ex)
                {
                    // A start failure is shown to the user and logged, and Setup reports failure.
                    bool modalResult = Kernel.UIService.ShowErrorMessage(ex.Message, false);
                    bool logResult = LogManager.LogError(ex);

                    return false;
                }
            }

            VNCConnectionInformation connectionInformation = new VNCConnectionInformation();

            // On the proxy path the view connects to the proxy on the local machine rather than to
            // the AMT host.
            connectionInformation.Host = UseProxy ? System.Net.IPAddress.Loopback.ToString() : connection.Intel.Host;
            connectionInformation.Port = UseProxy ? RedirectionProxy.ProxyPort : connection.Intel.Port;
            connectionInformation.Username = UseProxy ? string.Empty : connection.Intel.Username;
            connectionInformation.Password = UseProxy ? string.Empty : connection.Intel.Password;
            connectionInformation.DisableClipboard = connection.Intel.DisableClipboard;
            connectionInformation.ViewOnly = connection.Intel.ViewOnly;
            connectionInformation.Scaled = connection.Intel.Scaled;
            connectionInformation.ColorDepth = connection.Intel.ScreenColorDepth;
            connectionInformation.Encoding = connection.Intel.PreferredEncoding;
            connectionInformation.MouseCursorMode = connection.Intel.MouseCursorMode;
            connectionInformation.InvertMouseButtons = connection.Intel.SwapMouseButtons;
            connectionInformation.EmulateMiddleMouseButton = connection.Intel.EmulateThreeButton;
            connectionInformation.JpegCompression = connection.Intel.JPEGCompressionLevel;
            connectionInformation.ZLibCompression = connection.Intel.CustomCompressionLevel;
            connectionInformation.TrackMouseMovement = connection.Intel.TrackMouseMovement;
            connectionInformation.AltKeySymbol = connection.Intel.AltKeySymbol;
            connectionInformation.CommandKeySymbol = connection.Intel.CommandKeySymbol;
            connectionInformation.CtrlKeySymbol = connection.Intel.CtrlKeySymbol;
            connectionInformation.ShiftKeySymbol = connection.Intel.ShiftKeySymbol;
            // Full screen is used if either the connection's screen size is FullScreen or the
            // caller forces it through the open mode.
            connectionInformation.StartFullscreen = connection.ScreenSize == ScreenSize.FullScreen || openConnectionMode == OpenConnectionMode.ForceFullScreen;

            return View.Setup(connectionInformation);
        }

        public override bool Release()
        {
            // If the base class refuses the release, nothing is detached and false is returned.
            if (!base.Release())
            {
                return false;
            }

            View.OnConnected -= View_OnConnected;
            View.OnDisconnect -= View_OnDisconnect;
            View.OnConnectionLost -= View_OnConnectionLost;
            // Must match the AddObserver call in LoadView (same observer and key path).
            View.RemoveObserver(this, Client.Controls.ManagedConstants.Frame);
            View.Release();

            return true;
        }


        protected override void DoFocusContent()
        {
            base.DoFocusContent();

            // Guards against a view that is not loaded or not in a window yet; making the view
            // first responder sends keyboard input to the remote session.
            if (View != null && View.Window != null)
            {
                View.Window.MakeFirstResponder(View);
            }
        }


        /// <summary>
        /// Default defers to the global options by connection type: ARD uses ARDRenderingEngine and
        /// any other type uses VNCRenderingEngine. An explicit Mac engine on the connection is
        /// returned as is.
        /// </summary>
        static RenderingEngine GetRenderingEngine(Business.Connection connection)
        {
            if (connection.Intel.RenderingEngineMac == RenderingEngine.Default)
            {
                if (connection.ConnectionType == ConnectionType.ARD)
                {
                    return OptionManager.Options.ARDRenderingEngine;
                }

                else
                {
                    return OptionManager.Options.VNCRenderingEngine;
                }
            }

            return connection.Intel.RenderingEngineMac;
        }

        bool IsConnectionEncrypted(IntelAMTKVMRedirectionType redirectionType)
        {
            // Only RFBOverTLS counts as encrypted; the result goes into the proxy configuration.
            return redirectionType == IntelAMTKVMRedirectionType.RFBOverTLS;
        }

        void _Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers raises Elapsed on a pool thread, so the close is marshalled through
            // UIService.Invoke. A connection pinned in embedded mode (PinEmbeddedMode True) is
            // left open.
            _Timer.Enabled = false;

            if (Connection.PinEmbeddedMode != DefaultBoolean.True)
            {
                Kernel.UIService.Invoke(() => ConnectionResult.Close());
            }
        }

        void View_OnConnectionLost(object sender, System.EventArgs e)
        {
            #region stop and dispose proxy
            // Same atomic take-and-stop as in Disconnecting, so the proxy is stopped at most once.
            if (UseProxy)
            {
                AmtProxy proxy = System.Threading.Interlocked.Exchange(ref RedirectionProxy, null);
                if (proxy != null)
                {
                    proxy.Stop();
                }
            }
            #endregion stop and dispose proxy

            Kernel.UIService.Invoke(() =>
            {
                EmbeddedARDView view = null;

                // By the time the UI thread runs this, the controller may already be disposed. The
                // exception is swallowed, the view stays null, and only the processing flag is
                // reset.
                try
                {
                    view = View;
                }
                catch (System.ObjectDisposedException)
                {
                }

                if (view != null)
                {
                    view.Text = MsgResources.Disconnected.ToNSString();
                    view.ShowProgressIndicator = false;
                }

                EmbeddedContainer.IsProcessing = false;
            });

            if (OptionManager.Options.AutoCloseTabOnDisconnect)
            {
                // Arms the one-shot timer, which closes the tab five seconds later.
                _Timer.Enabled = true;
            }
        }

        void View_OnConnected(object sender, System.EventArgs e)
        {
            View.Text = Foundation.NSString.Empty;
            View.ShowProgressIndicator = false;

            EmbeddedContainer.IsProcessing = false;
        }

        /// <summary>
        /// Unlike a lost connection, a normal disconnect closes the controller immediately instead
        /// of waiting for the timer.
        /// </summary>
        void View_OnDisconnect(object sender, System.EventArgs e)
        {
            View.Text = MsgResources.Disconnected.ToNSString();
            View.ShowProgressIndicator = false;

            EmbeddedContainer.IsProcessing = false;

            Close();
        }
    }
}
