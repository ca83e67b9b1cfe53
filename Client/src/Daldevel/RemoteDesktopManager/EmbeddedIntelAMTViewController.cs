/*
 * Hosts an Intel AMT KVM session in an embedded tab by sending VNC settings, taken from the
 * connection's Intel options, to an EmbeddedARDView. When the redirection type is not Direct,
 * Setup starts an AmtProxy and points the viewer at the loopback address and the proxy's port with
 * empty credentials. Otherwise the viewer connects straight to the configured host. Events from
 * the view update its status text and clear the container's processing flag. A lost connection
 * also stops the proxy and, with auto-close on, arms a five-second timer that closes the tab
 * unless it is pinned.
 */
using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Forms;
using Timer = System.Timers.Timer;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;
using Net = System.Net;
using Daldevel.AMT;

namespace Daldevel.RemoteDesktopManager
{
    public class EmbeddedIntelAMTViewController : BaseEmbeddedViewController, IVNCView
    {
        
        /// <summary>
        /// Fires once per arming: it starts disabled, a lost connection enables it, and its handler
        /// disables it again.
        /// </summary>
        private readonly Timer _clearTimer;
		/// <summary>
		/// Assigned in Setup only for non-Direct redirection. It is nulled through an atomic swap
		/// when stopped, so Disconnecting and a lost connection never stop the same proxy twice.
		/// </summary>
		private AmtProxy _amtProxy;
		/// <summary>
		/// Once set it stays true. It decides whether the VNC target is the local proxy or the AMT
		/// host itself.
		/// </summary>
		private bool _useProxy;

        public EmbeddedIntelAMTViewController(EmbeddedConnectionResult embeddedConnectionResult) : base(embeddedConnectionResult)
        {
            // The interval is in milliseconds, so the tab closes 5 seconds after a lost
            // connection.
            _clearTimer = new Timer(5000);
            _clearTimer.Enabled = false;
            _clearTimer.Elapsed += ClearTimerOnElapsed;
            
            View.SetRendererView(GetRenderingEngine(embeddedConnectionResult.Connection));
            
            View.OnConnected += View_OnConnected;
            View.OnDisconnect += View_OnDisconnect;
            // The viewer does not prompt; Setup passes credentials in VNCConnectionInformation
            // instead.
            View.PromptForCredentialsEnabled = false;
        }

        /// <summary>
        /// Hides the base property with a typed one. It yields null if the base view is not an
        /// EmbeddedARDView.
        /// </summary>
        public new EmbeddedARDView View
        {
            get => base.View as EmbeddedARDView;
            set => base.View = value;
        }

        public override void Disconnecting()
        {
            base.Disconnecting();

            if (_useProxy)
            {
                // Exchange takes the proxy and leaves null in a single step, so only the first
                // caller gets a non-null instance to stop.
                System.Threading.Interlocked.Exchange(ref _amtProxy, null)?.Stop();
            }
            
            View.Disconnecting();
        }

        public override void LoadView()
        {
            View = new EmbeddedARDView();
            View.BackgroundColour = Client.ColorConstants.DefaultBackground;
            View.Text = Localization.Messages.Connecting.ToNSString();
            View.PreventDrawingWithSubViews = false;

            View.OnConnectionLost += ViewOnConnectionLost;

            // Release removes this observer; ObserveValue handles the notifications it produces.
            View.AddObserver(this, "preferredSize", NSKeyValueObservingOptions.New, IntPtr.Zero);
        }

        public void PasteToDistantClipboard()
        {
            View.PasteToDistantClipboard();
        }

        public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, nint context)
        {
            // Only preferredSize changes on this controller's own view are handled here; all
            // others go to the base.
            if ((string)keyPath == "preferredSize" && observed == (NSObject)View)
            {
                //  On mac the view frame is not updated when resized, we need to call the method to update the frame
                View.ResizeControl();
                return;
            }

            base.ObserveValue(keyPath, observed, change, context);
        }

        public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
        {
            // A failed base setup returns before any proxy is started.
            if (!base.Setup(connection, openConnectionMode))
                return false;

	        // Every type other than Direct goes through the proxy. For example, SecureUsb uses the
	        // proxy with secure redirection, and the other non-Direct types use it without.
	        if (connection.Intel.RedirectionType != IntelAMTKVMRedirectionType.Direct)
	        {
		        _useProxy = true;
		        
				var amtConfiguration = new AmtConfiguration(connection.Intel.Host,
					connection.Intel.Username,
			        connection.Intel.Password.ToSecureString(),
			        GetSecureRedirection(connection.Intel.RedirectionType));

				_amtProxy = new AmtProxy(amtConfiguration);

		        _amtProxy.OnLog += Console.WriteLine;
		        try
		        {
			        _amtProxy.Start();
		        }
		        catch (Exception e)
		        {
			        // A proxy that fails to start ends setup with an error message and a logged
			        // exception, and the viewer is never set up.
			        Kernel.UIService.ShowErrorMessage(e.Message);
			        LogManager.LogError(e);
			        return false;
		        }
	        }

			VNCConnectionInformation vncConnectionInformation = new VNCConnectionInformation
			{ Host = _useProxy ? Net.IPAddress.Loopback.ToString() : connection.Intel.Host,
				Port = _useProxy ? _amtProxy.ProxyPort : connection.Intel.Port,
				Username = _useProxy ? string.Empty : connection.Intel.Username,
				Password = _useProxy ? string.Empty : connection.Intel.Password,
				DisableClipboard = connection.Intel.DisableClipboard,
				ViewOnly = connection.Intel.ViewOnly,
				Scaled = connection.Intel.Scaled,
				ColorDepth = connection.Intel.ScreenColorDepth,
				Encoding = connection.Intel.PreferredEncoding,
				MouseCursorMode = connection.Intel.MouseCursorMode,
				InvertMouseButtons = connection.Intel.SwapMouseButtons,
				EmulateMiddleMouseButton = connection.Intel.EmulateThreeButton,
				JpegCompression = connection.Intel.JPEGCompressionLevel,
				ZLibCompression = connection.Intel.CustomCompressionLevel,
				TrackMouseMovement = connection.Intel.TrackMouseMovement,
				AltKeySymbol = connection.Intel.AltKeySymbol,
				CommandKeySymbol = connection.Intel.CommandKeySymbol,
				CtrlKeySymbol = connection.Intel.CtrlKeySymbol,
				ShiftKeySymbol = connection.Intel.ShiftKeySymbol,
				StartFullscreen = (connection.ScreenSize == ScreenSize.FullScreen) || openConnectionMode == OpenConnectionMode.FullScreen,

			};



	        return View.Setup(vncConnectionInformation);
        }

        public override bool Release()
        {
            // If the base refuses to release, the handlers and the observer stay attached.
            if (!base.Release())
                return false;

            View.OnConnected -= View_OnConnected;
            View.OnDisconnect -= View_OnDisconnect;
            View.OnConnectionLost -= ViewOnConnectionLost;
            View.RemoveObserver(this, "preferredSize");

            var connectionReleased = View.Release();

            return true;
        }

        protected override void DoFocusContent()
        {
            base.DoFocusContent();
            // The view can be outside any window, and then there is nothing to make first
            // responder.
            if (View != null)
            {
                if (View.Window != null)
                {
                    View.Window.MakeFirstResponder(View);
                }
            }
        }

        /// <summary>
        /// A Default engine falls back to a global option chosen by connection type. For example,
        /// Default on an ARD connection gives ARDRenderingEngine, and on any other type
        /// VNCRenderingEngine.
        /// </summary>
        private static RenderingEngine GetRenderingEngine(Connection connection)
        {
            if (connection.Intel.RenderingEngineMac == RenderingEngine.Default)
            {
                if (connection.ConnectionType == ConnectionType.ARD)
                {
                    return OptionManager.Options.ARDRenderingEngine;
                }

                return OptionManager.Options.VNCRenderingEngine;
            }

            return connection.Intel.RenderingEngineMac;
        }

        /// <summary>
        /// True only for SecureUsb.
        /// </summary>
        private bool GetSecureRedirection(IntelAMTKVMRedirectionType redirectionType)
        {
            return redirectionType == IntelAMTKVMRedirectionType.SecureUsb;
        }

        private void ClearTimerOnElapsed(object sender, ElapsedEventArgs e)
        {
	        // Disabling first keeps the timer from firing again while the tab closes.
	        _clearTimer.Enabled = false;

            // Pinned embedded tabs stay open. A System.Timers.Timer raises Elapsed on a
            // thread-pool thread, so the close is marshalled through the UI service.
            if (Connection.PinEmbeddedMode != DefaultBoolean.True)
                Kernel.UIService.Invoke(() => ConnectionResult.Close());
        }

        private void ViewOnConnectionLost(object sender, EventArgs e)
        {
	        // Stops the proxy here too, because a lost connection may never lead to Disconnecting.
	        if (_useProxy)
	        {
		        System.Threading.Interlocked.Exchange(ref _amtProxy, null)?.Stop();
	        }
	        Kernel.UIService.Invoke(() =>
			{
                EmbeddedARDView view = null;

                // The controller may already be disposed when this runs. The exception is
                // swallowed so the processing flag is still cleared.
                try
                {
                    view = View;
                }
                catch (ObjectDisposedException)
                {
                }

                if (view != null)
                {
                    view.Text = Daldevel.RemoteDesktopManager.Properties.MsgResources.Disconnected.ToNSString();
                    view.ShowProgressIndicator = false;
                }
                EmbeddedContainer.IsProcessing = false;
			});

            // Arming happens on the calling thread, outside the UI-thread callback.
            if (OptionManager.Options.AutoCloseTabOnDisconnect)
                _clearTimer.Enabled = true;
        }

        private void View_OnConnected(object sender, EventArgs e)
        {
	        View.Text = NSString.Empty;
            View.ShowProgressIndicator = false;
            EmbeddedContainer.IsProcessing = false;
        }

        private void View_OnDisconnect(object sender, EventArgs e)
        {
            View.Text = Daldevel.RemoteDesktopManager.Properties.MsgResources.Disconnected.ToNSString();
            View.ShowProgressIndicator = false;
            EmbeddedContainer.IsProcessing = false;
            // An orderly disconnect closes at once, whereas a lost connection closes only through
            // the timer.
            Close();
        }
    }

    /// <summary>
    /// Settings bag passed to EmbeddedARDView.Setup. The AMT controller fills only some of it, and
    /// the rest keep their default values.
    /// </summary>
    public class VNCConnectionInformation
    {

		public VNCAuthentificationType AuthentificationType { get; set; }
		public VNCKeySymbol AltKeySymbol { get; set; }
		public VNCKeySymbol ARDAltKeySymbol { get; set; }
		public VNCClipboardEncoding ClipboardEncoding { get; set; }
		public VNCColorDepth ColorDepth { get; set; }
		public VNCKeySymbol CommandKeySymbol { get; set; }
		public ConnectionType ConnectionType { get; set; }
		public VNCKeySymbol CtrlKeySymbol { get; set; }
		public int CustomCompressionLevel { get; set; }
		public bool DisableClipboard { get; set; }
		public bool EmulateMiddleMouseButton { get; set; }
		public VNCEncoding Encoding { get; set; }
		public string Host { get; set; }
		public bool InvertMouseButtons { get; set; }
		public int JpegCompression { get; set; }
		public string LogName { get; set; }
		public string LogPath { get; set; }
		public VNCCursorMode MouseCursorMode { get; set; }
		public string MsPassword { get; set; }
		public string Password { get; set; }
		public int Port { get; set; }
		public string ProxyHost { get; set; }
		public bool Scaled { get; set; }
		public VNCSelectDisplayMode SelectDisplay { get; set; }
		public int SelectDisplayIndex { get; set; }
		public ARDSessionSelectRequestType SessionSelectRequestType { get; set; }

		public VNCKeySymbol ShiftKeySymbol { get; set; }
		public bool StartFullscreen { get; set; }
		public bool TrackMouseMovement { get; set; }
		public string Username { get; set; }
		public bool ViewOnly { get; set; }
		public int ZLibCompression { get; set; }
		public bool IsAppleRemoteDesktop { get; set; }
    }
}
