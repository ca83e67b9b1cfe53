/*
 * Runs an embedded VMware console session by tunnelling it to a local VNC view. The constructor
 * subscribes to view events and may prompt for a VM id. Setup then requests a WebMKS ticket,
 * starts a websocket proxy for it and points the VNC view at the proxy's loopback port. The proxy
 * field is shared by Disconnecting, a lost connection and an unexpected proxy close. Each of these
 * disposes the proxy and nulls the field, so a later release is skipped.
 */
using System;
using System.Net;

using AppKit;
using CoreGraphics;

using Client;
using Core.Properties;

using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VMware;
using Daldevel.VMware;
using VimApi;
using VNCEncoding = Daldevel.Hub.Interoperability.Common.VNCEncoding;

namespace Daldevel.RemoteDesktopManager
{
    public class EmbeddedVMRCViewController : BaseEmbeddedViewController, IVNCView
    {
        /// <summary>
        /// Set only when the constructor runs to its end; it stays false if the VM id prompt is
        /// cancelled, and Setup then refuses to connect.
        /// </summary>
        private bool WillConnect;
        /// <summary>
        /// Guards the unexpected-close handler so its error message and disconnect happen at most
        /// once.
        /// </summary>
        private bool s_Display_Error = false;
        private VMRCWebSocketProxy Proxy;

        public EmbeddedVMRCViewController(EmbeddedConnectionResult embeddedConnectionResult)
            : base(embeddedConnectionResult, null)
        {
            View.OnConnected += OnConnected;
            View.OnDisconnect += OnDisconnect;

			View.PromptForCredentialsEnabled = false;

            if (Connection.VMRC.PromptForVMName)
            {
                string vmid = null;
                vmid = Kernel.UIService.ShowTextFieldDialog(Daldevel.RemoteDesktopManager.Properties.UIResources.FrmEnterAVMId_Title, null, null);

                // An empty or cancelled entry returns before WillConnect is set, so no ticket is
                // ever requested.
                if (string.IsNullOrEmpty(vmid))
                {
                    return;
                }

                Connection.VMRC.VMid = vmid;
            }

            this.WillConnect = true;
        }

        /// <summary>
        /// Hides the base View with the EmbeddedARDView type; the getter returns null if the base
        /// view is of another type.
        /// </summary>
        public EmbeddedARDView View
        {
            get { return base.View as EmbeddedARDView; }
            set { base.View = value; }
        }

        public void PasteToDistantClipboard()
        {
            this.View.PasteToDistantClipboard();
        }

        public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
        {
            // Each guard returns false before any network call: a failed base setup, missing VMRC
            // settings, or a cancelled VM id prompt.
            if (!base.Setup(connection, openConnectionMode) || Connection?.VMRC == null || !this.WillConnect)
                return false;

            var vmware = new VMwareClient(Connection.VMRC.Hostname, Connection.VMRC.UserName, Connection.VMRC.Password);
            VirtualMachineTicket ticked = null;

            try
            {
                // A failed ticket request is only logged and not shown to the user, unlike a
                // failed proxy start below.
                ticked = vmware.AcquireWebMksTicket(Connection.VMRC.VMid);
            }
            catch (Exception e)
            {
                LogManager.LogError(e.Message);
                return false;
            }
       

            if (null == ticked)
            {
                return false;
            }

            // The proxy targets the host named in the ticket, falling back to the configured
            // hostname when the ticket's host is empty.
            this.Proxy = new VMRCWebSocketProxy(string.IsNullOrEmpty(ticked.host) ? Connection.VMRC.Hostname : ticked.host, ticked.ticket);
            this.Proxy.OnUnexpectedClose += this.Proxy_OnUnexpectedClose;

            try
            {
                this.Proxy.Start();
            }

            catch (Exception e)
            {
                Kernel.UIService.ShowErrorMessage(e.Message, false);
                LogManager.LogError(e);

                return false;
            }



            // The VNC view connects to the proxy on the loopback address with empty credentials.
            // The left Alt, Control and Shift keysyms are used, Command maps to Super, and ZRLE
            // encoding is requested.
            VNCConnectionInformation ci = new VNCConnectionInformation();
            ci.Host = IPAddress.Loopback.ToString();
            ci.Port = Proxy.Port;
            ci.Username = string.Empty;
            ci.Password = string.Empty;
            ci.AltKeySymbol = VNCKeySymbol.V_XK_Alt_L;
            ci.CommandKeySymbol = VNCKeySymbol.V_XK_Super_L;
            ci.CtrlKeySymbol = VNCKeySymbol.V_XK_Control_L;
            ci.ShiftKeySymbol = VNCKeySymbol.V_XK_Shift_L;
            ci.Encoding = VNCEncoding.Zrle;
            ci.StartFullscreen = Connection.VMRC.Fullsreen;

            return View.Setup(ci);
        }

        public override void LoadView()
        {
            // Runs from the base constructor, before this class's constructor attaches OnConnected
            // and OnDisconnect to the view created here.
            View = new EmbeddedARDView ();
            View.BackgroundColour = ColorConstants.DefaultBackground;
			View.Text = Resources.Connecting.ToNSString();
			View.PreventDrawingWithSubViews = false;
            View.OnConnectionLost += View_OnConnectionLost;
            View.SetRendererView(OptionManager.Options.VNCRenderingEngine);
        }

        public override void Disconnecting()
        {
            // The proxy is disposed before the view disconnects, and the field is nulled so later
            // cleanup paths skip it.
            base.Disconnecting();
            if (this.Proxy != null)
            {
                this.Proxy.Dispose();
                this.Proxy = null;
            }
            View.Disconnecting();
        }

        private void OnConnected(object sender, EventArgs e)
        {
            View.Text = string.Empty.ToNSString();
            View.ShowProgressIndicator = false;
            // Clears the container's busy state once the session is up.
            EmbeddedContainer.IsProcessing = false;
        }

        private void OnDisconnect(object sender, EventArgs e)
        {
            View.Text = Daldevel.RemoteDesktopManager.Properties.MsgResources.Disconnected.ToNSString();
            View.ShowProgressIndicator = false;
            EmbeddedContainer.IsProcessing = false;
            // The controller closes after the view shows the disconnected text.
            Close();
        }

        protected override void DoFocusContent()
        {
            base.DoFocusContent();
            if (View != null && View.Window != null)
                View.Window.MakeFirstResponder(View);
        }

        void View_OnConnectionLost(object sender, EventArgs e)
        {
            // The proxy is released on the calling thread; only the view and container updates are
            // queued through Kernel.UIService.Invoke.
            if (this.Proxy != null)
            {
                this.Proxy.Dispose();
                this.Proxy = null;
            }
            Kernel.UIService.Invoke(() => {
                try
                {
                    var view = View;
                    if (view != null)
                    {
                        view.Text = Daldevel.RemoteDesktopManager.Properties.MsgResources.Disconnected.ToNSString();
                        view.ShowProgressIndicator = false;
                    }

                    // Null checks here cover a view or container that is gone by the time the
                    // queued update runs; ObjectDisposedException from either is ignored.
                    if (this.EmbeddedContainer != null)
                        this.EmbeddedContainer.IsProcessing = false;
                }
                catch (ObjectDisposedException)
                {
                }
            });
        }

        void Proxy_OnUnexpectedClose(object sender, VMRCWebSocketProxy.ProxyEventArgs args)
        {
            // Only the first unexpected close shows the message and calls Disconnecting, which
            // disposes the proxy; any later close event is ignored.
            if (!this.s_Display_Error)
            {
                var ok = Kernel.UIService.ShowErrorMessage(args.Message);
                this.s_Display_Error = true;
                this.Disconnecting();
            }
        }
    }
}
