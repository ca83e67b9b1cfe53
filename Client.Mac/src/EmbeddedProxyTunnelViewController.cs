/*
 * Runs a proxy tunnel inside an embedded view and shows its progress. Setup copies the
 * connection's ProxyTunnel settings into key-value-observed panel properties and into a
 * ProxyTunnel, maps the tunnel type and subscribes to its events. Connect starts the tunnel, and
 * Close and Disconnecting stop it, with Disconnecting also unsubscribing. Tunnel events are passed
 * through ThreadManager.Invoke, appended to the log text view with a shared attribute dictionary,
 * and reflected in the status text and color. Setup has to succeed before Connect so that the
 * tunnel settings and handlers are in place.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedProxyTunnelViewController")]
    public class EmbeddedProxyTunnelViewController : BaseEmbeddedViewController
    {
        /// <summary>
        /// Created in both constructors, configured by Setup, started by Connect and stopped by
        /// Close or Disconnecting.
        /// </summary>
        private readonly ProxyTunnel tunnel;

        /// <summary>
        /// Used when the native side creates the controller from a handle; it sets only the log
        /// style and the tunnel, leaving the connection fields unset.
        /// </summary>
        public EmbeddedProxyTunnelViewController(IntPtr handle) : base(handle)
        {
            // The log style is an 11-point caption font in white, and the object and key arrays
            // pair up by index.
            var dict = NSDictionary.FromObjectsAndKeys(new NSObject[] { FontHelper.GetFont(FontHelper.CaptionFont, 11), NSColor.White }, new NSString[] { AppkitConstants.NSFontAttributeName, AppkitConstants.NSForegroundColorAttributeName });
            this.LogsAttributes = dict;

            this.tunnel = new ProxyTunnel();
        }

        /// <summary>The connector's: the view (EmbeddedProxyTunnelView) loads on first use, as a nib named for it does.</summary>
        public EmbeddedProxyTunnelViewController(Daldevel.RemoteDesktopManager.Business.Connectors.Results.EmbeddedConnectionResult embeddedConnectionResult) : base("EmbeddedProxyTunnelView")
        {
            this.LogsAttributes = NSDictionary.FromObjectsAndKeys(new NSObject[] { FontHelper.GetFont(FontHelper.CaptionFont, 11), NSColor.White }, new NSString[] { AppkitConstants.NSFontAttributeName, AppkitConstants.NSForegroundColorAttributeName });
            this.tunnel = new ProxyTunnel();
            // A null result leaves these fields null, while a containing window of another type
            // makes this cast throw; the `as` on the next line gives null instead.
            EmbeddedContainingWindow = (AppUIEditorTabControllerItem)embeddedConnectionResult?.EmbeddedContainingWindow;
            EmbeddedContainer = embeddedConnectionResult?.EmbeddedContainer as IFormConnectionContainer;
            ConnectionResult = embeddedConnectionResult;
            Connection = embeddedConnectionResult?.Connection;
        }


        /// <summary>
        /// This outlet is bound when the nib loads and is null before that, so the log handlers
        /// need the view to be loaded.
        /// </summary>
        [Outlet]
        private NSTextView txtLogs { get; set; }

        /// <summary>
        /// Disposes the outlet's managed wrapper and clears it so that later reads see null.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (txtLogs != null)
            {
                txtLogs.Dispose();
                txtLogs = null;
            }
        }

        #region Status Panel

        /// <summary>
        /// Each status property wraps its write in WillChangeValue/DidChangeValue so that Cocoa
        /// bindings on the exported key see the change.
        /// </summary>
        private string connectionStatus;
        [Export("connectionStatus")]
        public string ConnectionStatus
        {
            get
            {
                return this.connectionStatus;
            }

            set
            {
                this.WillChangeValue("connectionStatus");
                this.connectionStatus = value;
                this.DidChangeValue("connectionStatus");
            }
        }

        private NSColor connectionStatusColor;
        [Export("connectionStatusColor")]
        public NSColor ConnectionStatusColor
        {
            get
            {
                return this.connectionStatusColor;
            }

            set
            {
                this.WillChangeValue("connectionStatusColor");
                this.connectionStatusColor = value;
                this.DidChangeValue("connectionStatusColor");
            }
        }

        private string sourceString;
        /// <summary>
        /// Destination is stored in sourceString and Source in destinationString; bindings go by
        /// the exported keys, not by the field names.
        /// </summary>
        [Export("destination")]
        public string Destination
        {
            get
            {
                return this.sourceString;
            }

            set
            {
                this.WillChangeValue("destination");
                this.sourceString = value;
                this.DidChangeValue("destination");
            }
        }

        private int destinationPort;
        [Export("destinationPort")]
        public int DestinationPort
        {
            get
            {
                return this.destinationPort;
            }

            set
            {
                this.WillChangeValue("destinationPort");
                this.destinationPort = value;
                this.DidChangeValue("destinationPort");
            }
        }

        private string destinationString;
        [Export("source")]
        public string Source
        {
            get
            {
                return this.destinationString;
            }

            set
            {
                this.WillChangeValue("source");
                this.destinationString = value;
                this.DidChangeValue("source");
            }
        }

        /// <summary>
        /// Setup sets this from the settings, and OnConnectCompleted sets it again from
        /// tunnel.LocalPort, so the panel shows whatever LocalPort holds after completion.
        /// </summary>
        private int sourcePort;
        [Export("sourcePort")]
        public int SourcePort
        {
            get
            {
                return this.sourcePort;
            }

            set
            {
                this.WillChangeValue("sourcePort");
                this.sourcePort = value;
                this.DidChangeValue("sourcePort");
            }
        }
        #endregion
        
        #region Logs

        /// <summary>
        /// Every log append uses it, so all entries share one font and color.
        /// </summary>
        private NSDictionary LogsAttributes;
        #endregion

        /// <summary>
        /// Hides the base View behind a typed cast, which throws if the loaded view is of another
        /// class.
        /// </summary>
        public new EmbeddedProxyTunnelView View
        {
            get
            {
                return (EmbeddedProxyTunnelView)base.View;
            }
        }

        /// <summary>
        /// Stops the tunnel before the base teardown, but unlike Disconnecting it leaves the event
        /// handlers attached.
        /// </summary>
        public override void Close()
        {
            this.tunnel.Disconnect();
            base.Close();
        }

        /// <summary>
        /// The return value comes from base.Connect alone, and the tunnel's outcome reaches the UI
        /// through OnConnectCompleted.
        /// </summary>
        public override bool Connect()
        {
            var code = this.tunnel.Connect();
            return base.Connect();
        }

        /// <summary>
        /// Disconnects before detaching, so an event raised synchronously by Disconnect still
        /// reaches the handlers.
        /// </summary>
        public override void Disconnecting()
        {
            this.tunnel.Disconnect();
            this.tunnel.Completed -= this.OnConnectCompleted;
            this.tunnel.Disconnected -= this.OnDisconnected;
            this.tunnel.Log -= this.OnLog;
            this.tunnel.Interactive -= this.OnProxyPasswordNeeded;

            base.Disconnecting();
        }

        /// <summary>
        /// The base setup always runs first, and on a false return the tunnel is left unsubscribed.
        /// </summary>
        public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
        {
            base.Setup(connection, openConnectionMode);

            // A destination port of zero or less stops here with an error message; for example,
            // Port 0 returns false before any panel property is set.
            if (connection.ProxyTunnel.Port <= 0)
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.TheRemotePortIsInvalidPleaseVerifyYourSettings, false);
                return false;
            }

            this.Source = !string.IsNullOrEmpty(connection.ProxyTunnel.LocalHost) ? connection.ProxyTunnel.LocalHost : "127.0.0.1";
            this.SourcePort = connection.ProxyTunnel.LocalPort;

            this.Destination = connection.ProxyTunnel.Host;
            this.DestinationPort = connection.ProxyTunnel.Port;

            // Maps the settings enum onto the protocol library's enum, and any other value returns
            // false with no message after the panel addresses are already set.
            switch (connection.ProxyTunnel.ProxyType)
            {
                case ProxyTunnelType.Direct:
                    this.tunnel.ProxyType = Daldevel.Protocols.ProxyType.PROXY_TYPE_NONE;
                    break;
                case ProxyTunnelType.Http:
                    this.tunnel.ProxyType = Daldevel.Protocols.ProxyType.HTTP;
                    break;
                case ProxyTunnelType.Socks4:
                    this.tunnel.ProxyType = Daldevel.Protocols.ProxyType.SOCKS4;
                    break;
                case ProxyTunnelType.Socks5:
                    this.tunnel.ProxyType = Daldevel.Protocols.ProxyType.SOCKS5;
                    break;
                default:
                    return false;
            }

            // A zero proxy port falls back by type: 80 for HTTP, 1080 for both SOCKS kinds and
            // Direct.
            int proxyPort = connection.ProxyTunnel.ProxyPort;
            // The fallback applies only to exactly zero, so a negative ProxyPort reaches the
            // tunnel unchanged.
            if (proxyPort == 0)
            {
                proxyPort = connection.ProxyTunnel.ProxyType == ProxyTunnelType.Http ? 80 : 1080;
            }

            this.tunnel.ProxyHost = connection.ProxyTunnel.ProxyHost;
            this.tunnel.ProxyPort = proxyPort;
            this.tunnel.ProxyUser = connection.ProxyTunnel.Username;
            this.tunnel.ProxyPassword = connection.ProxyTunnel.Password.ToSecretString();

            this.tunnel.LocalHost = connection.ProxyTunnel.LocalHost;
            this.tunnel.LocalPort = connection.ProxyTunnel.LocalPort;
            this.tunnel.Host = connection.ProxyTunnel.Host;
            this.tunnel.Port = connection.ProxyTunnel.Port;

            // Handlers are added on each successful Setup and removed only in Disconnecting, so
            // two Setups without a Disconnecting attach each handler twice.
            this.tunnel.Completed += this.OnConnectCompleted;
            this.tunnel.Disconnected += this.OnDisconnected;
            this.tunnel.Log += this.OnLog;
            this.tunnel.Interactive += this.OnProxyPasswordNeeded;

            return true;
        }

        /// <summary>
        /// Goes through ThreadManager.Invoke before it touches the text view and the bound
        /// properties.
        /// </summary>
        private void OnConnectCompleted(object sender, CompletionCode code)
        {
            ThreadManager.Invoke(() => 
            {
                NSAttributedString attributedString = new NSAttributedString($"Proxy Completed: {code}{Environment.NewLine}",
                    this.LogsAttributes);

                // Editable is switched on for the append and back off afterwards, so the log stays
                // read-only for the user.
                this.txtLogs.Editable = true;
                ((NSMutableAttributedString) this.txtLogs.TextStorage).Append(attributedString);
                this.txtLogs.Editable = false;

                // Refreshes the panel's local port with the value the tunnel holds at completion.
                this.SourcePort = this.tunnel.LocalPort;

                // Only Success gives the connected label in dark green, and every other code shows
                // not connected in red.
                if (code == CompletionCode.Success)
                {
                    this.ConnectionStatus = UIResources.lblConnectionStatusConnected;
                    this.ConnectionStatusColor = ColorConstants.DarkGreen;
                }
                else
                {
                    this.ConnectionStatus = UIResources.lblConnectionStatusNotConnected;
                    this.ConnectionStatusColor = NSColor.Red;
                }
            }, false, false);
        }

        private void OnDisconnected(object sender, EventArgs e)
        {
            ThreadManager.Invoke(() =>
            {
                NSAttributedString attributedString =
                    new NSAttributedString(
                        $"Proxy Disconnected: {this.tunnel.DisconnectionCause?.Message}{Environment.NewLine}",
                        this.LogsAttributes);

                // Any exception from the append or the status update is discarded.
                try
                {
                    this.txtLogs.Editable = true;
                    ((NSMutableAttributedString)this.txtLogs.TextStorage).Append(attributedString);
                    this.txtLogs.Editable = false;

                    this.ConnectionStatus = UIResources.lblConnectionStatusNotConnected;
                    this.ConnectionStatusColor = NSColor.Red;
                }
                catch (Exception)
                {
                }
            }, false, false);
        }

        /// <summary>
        /// Appends the text as given, adding no newline and ignoring the log type, unlike the
        /// completion and disconnect entries.
        /// </summary>
        private void OnLog(object sender, Daldevel.Protocols.LogType type, string text)
        {
            ThreadManager.Invoke(() =>
            {
                NSAttributedString attributedString = new NSAttributedString(text,
                    this.LogsAttributes);

                this.txtLogs.Editable = true;
                ((NSMutableAttributedString)this.txtLogs.TextStorage).Append(attributedString);
                this.txtLogs.Editable = false;
            }, false, false);
        }

        /// <summary>
        /// Answers every interactive request from the tunnel through TerminalControls.Answer with a
        /// null reply.
        /// </summary>
        private void OnProxyPasswordNeeded(object sender, Interactive interactive)
        {
            TerminalControls.Answer(interactive, null);
        }
    }
}
