/*
 * Hosts a proxy tunnel session inside an embedded tab. Setup copies the connection's tunnel
 * settings (proxy type, proxy server, local endpoint and destination) into a ProxyTunnel and
 * subscribes to its events. Connect starts the tunnel and Close stops it. The tunnel's completion,
 * disconnection and log events update a status label and append to a log text view, with the
 * widget changes routed through ThreadManager. Setup must run before Connect, because only Setup
 * fills in the tunnel's endpoints and attaches the handlers.
 */
using System;

using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Extensions;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

using Client.Helpers;

using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;

namespace Client.Views.Embedded
{
    public class EmbeddedProxyTunnelView : BaseEmbeddedView
    {
        #region Builder components

        [Builder.Object]
        private readonly Label lblConnectionStatusConnecting = null;
        [Builder.Object]
        private readonly Box boxContent = null;
        [Builder.Object]
        private readonly TextView txtLogs = null;
        [Builder.Object]
        private readonly Image imgLsofWarning = null;

        #endregion

        /// <summary>
        /// The single tunnel this view owns for its whole lifetime: Setup configures it, Connect
        /// starts it and Close disconnects it.
        /// </summary>
        private readonly ProxyTunnel proxyTunnel = new ProxyTunnel();
        /// <summary>
        /// The status texts are read once at construction, so the event handlers reuse the same
        /// strings.
        /// </summary>
        private readonly string statusConnected = UIResources.lblConnectionStatusConnected;
        private readonly string statusNotConnected = UIResources.lblConnectionStatusNotConnected;

        public EmbeddedProxyTunnelView(EmbeddedConnectionResult result) : this(result, BuilderHelper.CreateBuilder())
        {

        }

        /// <summary>
        /// Loads the widget tree from the builder's EmbeddedProxyTunnelView object, binds the
        /// Builder.Object fields, and then puts the status label in its connecting style.
        /// </summary>
        public EmbeddedProxyTunnelView(EmbeddedConnectionResult result, Builder builder) : base(
            result, builder.GetRawOwnedObject("EmbeddedProxyTunnelView"))
        {
            // Autoconnect must come first; until it runs, the builder-bound fields are still null
            // and the lines below would fail.
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            // Clearing the classes first leaves connectionStatusConnecting as the label's only
            // style class; the event handlers use the same clear-then-add pattern to switch
            // styles.
            this.lblConnectionStatusConnecting.StyleContext.ClearClasses();

            this.lblConnectionStatusConnecting.StyleContext.AddClass("connectionStatusConnecting");

            this.lblConnectionStatusConnecting.Text = UIResources.lblConnectionStatusConnecting;

            this.imgLsofWarning.Pixbuf = ImageResources.WarningSmall.ToPixbuf();
        }

        public override void Close()
        {
            // Stops the tunnel before the base view closes.
            proxyTunnel.Disconnect();
            base.Close();
        }

        public override bool Connect()
        {
            // Starts the tunnel with the values copied in Setup; the caller sees only the result
            // of base.Connect.
            proxyTunnel.Connect();
            return base.Connect();
        }

        public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
        {
            base.Setup(connection, openConnectionMode);

            // A zero or negative destination port is rejected before any widget is added or any
            // tunnel value is set.
            if (connection.ProxyTunnel.Port <= 0)
            {
                UIManager.ShowErrorMessage(MsgResources.TheRemotePortIsInvalidPleaseVerifyYourSettings);

                return false;
            }

            // Shows the configured local and destination endpoints in the content box.
            this.boxContent.Add(new EmbeddedPortForwardSettingsView(null, connection.ProxyTunnel.LocalHost,
                connection.ProxyTunnel.LocalPort, connection.ProxyTunnel.Host, connection.ProxyTunnel.Port));

            // ProxyType
            switch (connection.ProxyTunnel.ProxyType)
            {
                // Maps the connection's tunnel type onto the protocol library's proxy type. Any
                // other value makes Setup return false before the proxy, endpoints or handlers are
                // set.
                case ProxyTunnelType.Http: this.proxyTunnel.ProxyType = Daldevel.Protocols.ProxyType.Http; break;
                case ProxyTunnelType.Socks5: this.proxyTunnel.ProxyType = Daldevel.Protocols.ProxyType.Socks5; break;
                case ProxyTunnelType.Socks4: this.proxyTunnel.ProxyType = Daldevel.Protocols.ProxyType.Socks4; break;
                case ProxyTunnelType.Socks4a: this.proxyTunnel.ProxyType = Daldevel.Protocols.ProxyType.Socks4A; break;
                default:
                    return false;
            }
            // Proxy Server
            int proxyPort = connection.ProxyTunnel.ProxyPort;
            // A stored port of 0 means no port was set, so the usual default applies: 80 for Http
            // and 1080 for the SOCKS types. For example, Socks5 with port 0 reaches the proxy on
            // 1080.
            if (proxyPort == default)
                proxyPort = connection.ProxyTunnel.ProxyType == ProxyTunnelType.Http ? 80 : 1080;
            this.proxyTunnel.ProxyHost = connection.ProxyTunnel.ProxyHost;
            this.proxyTunnel.ProxyPort = proxyPort;
            this.proxyTunnel.ProxyUser = connection.ProxyTunnel.Username;
            // The password is converted through SecretStringUtils before it is handed to the
            // tunnel.
            this.proxyTunnel.ProxyPassword = SecretStringUtils.FromString(connection.ProxyTunnel.Password);
            // Local
            this.proxyTunnel.LocalHost = connection.ProxyTunnel.LocalHost;
            this.proxyTunnel.LocalPort = connection.ProxyTunnel.LocalPort;
            // Destination
            this.proxyTunnel.Host = connection.ProxyTunnel.Host;
            this.proxyTunnel.Port = connection.ProxyTunnel.Port;

            // The handlers are attached only here, so the view gets no tunnel events until Setup
            // has succeeded.
            this.proxyTunnel.Completed += this.ProxyTunnel_Completed;
            this.proxyTunnel.Disconnected += this.proxyTunnel_Disconnected;
            this.proxyTunnel.Log += this.ProxyTunnel_Log;

            return true;
        }

        private void ProxyTunnel_Completed(object sender, CompletionCode code)
        {
            // The completion code is appended to the log. The label then switches to connected for
            // Success and to not connected for every other code.
            string msg = "proxyTunnel_Completed: " + code + "\r\n";

            ThreadManager.Invoke(() =>
            {
                this.txtLogs.Buffer.Text += msg;

                if (code == CompletionCode.Success)
                {
                    ThreadManager.Invoke(() =>
                    {
                        this.lblConnectionStatusConnecting.Text = statusConnected;
                        this.lblConnectionStatusConnecting.StyleContext.ClearClasses();
                        this.lblConnectionStatusConnecting.StyleContext.AddClass("connectionStatusConnected");
                    });
                }
                else
                {
                    ThreadManager.Invoke(() =>
                    {
                        this.lblConnectionStatusConnecting.Text = statusNotConnected;
                        this.lblConnectionStatusConnecting.StyleContext.ClearClasses();
                        this.lblConnectionStatusConnecting.StyleContext.AddClass("connectionStatusDisconnected");
                    });
                }
            });
        }

        private void proxyTunnel_Disconnected(object sender, EventArgs e)
        {
            // Only the status label is changed in this handler, and any exception raised while
            // updating it is swallowed.
            string info = "proxyTunnel_Disconnected: " + this.proxyTunnel.DisconnectionCause?.Message;

            ThreadManager.Invoke(() =>
            {
                try
                {
                    ThreadManager.Invoke(() =>
                    {
                        this.lblConnectionStatusConnecting.Text = statusNotConnected;
                        this.lblConnectionStatusConnecting.StyleContext.ClearClasses();
                        this.lblConnectionStatusConnecting.StyleContext.AddClass("connectionStatusDisconnected");
                    });
                }
                catch (Exception) { }
            });
        }

        private void ProxyTunnel_Log(object sender, LogType type, string message)
        {
            // Each log message is appended as it arrives. No line break is added, unlike the
            // completion line above.
            ThreadManager.BeginInvoke(() =>
            {
                this.txtLogs.Buffer.Text += message;
            });
        }

    }
}
