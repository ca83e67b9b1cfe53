/*
 * Shows a VMware virtual machine console inside an embedded VNC view. The constructor wires the
 * view's status events and can ask the user for the VM id. Setup then logs in to the host, gets a
 * WebMKS ticket for that VM and starts a local websocket proxy with the ticket. It points the
 * view's VNC connection at loopback on the proxy's port. The proxy is state shared by several
 * teardown paths, and each of them disposes it and sets it to null.
 */
using System;
using System.Text;
using AppKit;
using Foundation;
using CoreGraphics;
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Views;
using Daldevel.VMware;
using VimApi;
using Daldevel.RemoteDesktopManager.Business.VMware;
using Daldevel.RemoteDesktopManager.Business.Connectors.VMRC.VMwareConnector;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Forms;
using System.Net;

namespace Daldevel.RemoteDesktopManager
{
    public class EmbeddedVMRCViewController : BaseEmbeddedViewController, IVNCView
    {
        /// <summary>
        /// Lets only the first unexpected proxy close show an error and start a disconnect; it is
        /// never reset, so later closes stay silent.
        /// </summary>
        private bool connectionErrorDisplayed;
        /// <summary>
        /// Set only on the last line of the constructor, so it stays false when the VM id prompt
        /// returns empty, and Setup then refuses to connect.
        /// </summary>
        private bool WillConnect { get; set; }
        private VMRCWebSocketProxy Proxy { get; set; }

        /// <summary>
        /// Hides the base View with a cast, so it yields null when the loaded view is not an
        /// EmbeddedARDView.
        /// </summary>
        public EmbeddedARDView View
        {
            get { return base.View as EmbeddedARDView; }
            set { base.View = value; }
        }

        public EmbeddedVMRCViewController(EmbeddedConnectionResult embeddedConnectionResult) : base(embeddedConnectionResult)
        {

            // Reading View here makes AppKit call LoadView first, so these handlers attach to the
            // EmbeddedARDView created there.
            View.OnConnected += (sender, e) =>
            {
                View.Text = Foundation.NSString.Empty;
                View.ShowProgressIndicator = false;
                EmbeddedContainer.IsProcessing = false;
            };

            // Clears the status and progress, then closes the controller itself.
            View.OnDisconnect += (sender, e) =>
            {
                View.Text = MsgResources.Disconnected.ToNSString();
                View.ShowProgressIndicator = false;
                EmbeddedContainer.IsProcessing = false;
                this.Close();
            };

            View.PromptForCredentialsEnabled = false;

            // A prompted id replaces the stored VMid; a cancelled or empty answer returns early,
            // leaving WillConnect false.
            if (this.Connection.VMRC.PromptForVMName)
            {
                string vmid = null;
                vmid = Kernel.UIService.ShowTextFieldDialog(UIResources.FrmEnterAVMId_Title);

                if (string.IsNullOrEmpty(vmid))
                {
                    return;
                }

                this.Connection.VMRC.VMid = vmid;
            }

            WillConnect = true;
        }

        public void PasteToDistantClipboard()
        {
            this.View.PasteToDistantClipboard();
        }

        public override bool Setup(Business.Connection connection, OpenConnectionMode openConnectionMode)
        {
            // Fails early when the base setup fails, the connection has no VMRC settings or the VM
            // id prompt was cancelled, before any host call is made.
            if (!base.Setup(connection, openConnectionMode) || this.Connection?.VMRC == null || !WillConnect)
            {
                return false;
            }

            var client = new VMwareClient(this.Connection.VMRC.Hostname, this.Connection.VMRC.UserName, this.Connection.VMRC.Password);
            VirtualMachineTicket ticket = null;

            try
            {
                // Any failure while logging in or requesting the ticket is only logged, with no
                // message box, and Setup reports false.
                ticket = client.AcquireWebMksTicket(this.Connection.VMRC.VMid);
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex.Message);
                return false;
            }

            if (ticket == null)
            {
                return false;
            }

            // Falls back to the connection's hostname when the ticket names no host of its own.
            Proxy = new VMRCWebSocketProxy(string.IsNullOrEmpty(ticket.host) ? this.Connection.VMRC.Hostname : ticket.host, ticket.ticket);

            Proxy.OnUnexpectedClose += Proxy_OnUnexpectedClose;

            try
            {
                this.Proxy.Start();
            }
            catch (Exception ex)
            {
                Kernel.UIService.ShowErrorMessage(ex.Message);
                LogManager.LogError(ex);
                return false;
            }

            // The VNC view connects only to the local proxy, never to the VMware host. Username
            // and password stay empty because the ticket handed to the proxy carries the
            // authorization.
            var info = new VNCConnectionInformation();
            info.Host = IPAddress.Loopback.ToString();
            info.Port = Proxy.Port;
            info.Username = string.Empty;
            info.Password = string.Empty;
            info.AltKeySymbol = VNCKeySymbol.KeySymbol_AltKey;
            info.CommandKeySymbol = VNCKeySymbol.KeySymbol_Command;
            info.CtrlKeySymbol = VNCKeySymbol.KeySymbol_ControlKey;
            info.ShiftKeySymbol = VNCKeySymbol.KeySymbol_ShiftKey;
            info.Encoding = VNCEncoding.Tight;
            info.StartFullscreen = this.Connection.VMRC.Fullsreen;

            return View.Setup(info);
        }

        private void Proxy_OnUnexpectedClose(object sender, VMRCWebSocketProxy.ProxyEventArgs e)
        {
            // The proxy is disposed inside Disconnecting, and the flag blocks a second error
            // dialog if the proxy fires again.
            if (!connectionErrorDisplayed)
            {
                UIManager.ShowErrorMessage(e.Message);
                connectionErrorDisplayed = true;
                Disconnecting();
            }
        }

        public override void LoadView()
        {
            View = new EmbeddedARDView();
            View.BackgroundColour = ColorConstants.DefaultBackground;
            View.Text = 2.LS(SectionKeySEventHandling.m);
            View.PreventDrawingWithSubViews = false;
            // On connection loss, the proxy is dropped at once and the UI is updated through
            // Invoke. Reading View is guarded because the controller may already be disposed by
            // the time the delegate runs.
            View.OnConnectionLost += (sender, e) =>
            {
                if (Proxy != null)
                {
                    Proxy.Dispose();
                    Proxy = null;
                }

                Kernel.UIService.Invoke(() =>
                {
                    EmbeddedARDView view = null;
                    try
                    {
                        view = View;
                    }
                    catch (ObjectDisposedException) { }

                    if (view != null)
                    {
                        view.Text = MsgResources.Disconnected.ToNSString();
                        view.ShowProgressIndicator = false;
                    }

                    if (this.EmbeddedContainer != null)
                    {
                        this.EmbeddedContainer.IsProcessing = false;
                    }
                });
            };

            // The rendering engine is read from the global options once, when the view loads.
            View.SetRendererView(OptionManager.Options.VNCRenderingEngine);
        }

        /// <summary>
        /// The base teardown runs first, then the proxy is released and the view disconnects. The
        /// null check keeps a repeated call from disposing the proxy twice.
        /// </summary>
        public override void Disconnecting()
        {
            base.Disconnecting();

            if (this.Proxy != null)
            {
                this.Proxy.Dispose();
                this.Proxy = null;
            }

            View.Disconnecting();
        }

        protected override void DoFocusContent()
        {
            base.DoFocusContent();

            // Focus is only moved when the view is already in a window; otherwise nothing happens.
            if (View != null && View.Window != null)
            {
                var result = View.Window.MakeFirstResponder(View);
            }
        }
    }
}
