/*
 * Edits the proxy server host and port of a connection, acting as the settings editor the
 * attribute links to the proxy server type descriptor. It loads the
 * ProxyServerConnectionSettingsView nib from the main bundle and binds a port selector to
 * ConnectionModel.ProxyServer with 8999 as the default. A browse action picks the host, and a test
 * action pings the server inside a wait-progress call and then reports success or the error text.
 * OnBeforeOKClick requires a host and replaces a non-positive port with 8999.
 */
using System;
using Foundation;
using AppKit;
using ObjCRuntime;
using CoreGraphics;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Client.ViewModels.ConnectionSettings;
using Client.Controls;
using Exception = System.Exception;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Services;


namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(ProxyServerConnectionTypeDescriptor))]
    [Register("ProxyServerConnectionSettingsViewController")]
    public class ProxyServerConnectionSettingsViewController : BaseSettingsViewController
    {
        #region Constructors

        public ProxyServerConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ProxyServerConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public ProxyServerConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "ProxyServerConnectionSettingsView", NSBundle.MainBundle)
        {
        }
        #endregion

        #region Properties

        [Outlet]
        private PortSelectorView psPortSelector { get; set; }

        #region Action Methods

        [Action("butBrowseClick:")]
        private void ButBrowseClick(NSObject sender)
        {
            // The model's host is overwritten only when SelectHost returns a non-null value.
            var host = Kernel.UIService.SelectHost(null);

            if (host != null)
            {
                this.ConnectionModel.ProxyServer.Host = host;
            }
        }

        [Action("butTestConnectionClick:")]
        private void ButTestConnectionClick(NSObject sender)
        {
            // Host and port are read once, so the test uses the model's values at click time.
            string host = this.ConnectionModel.ProxyServer.Host;
            int port = this.ConnectionModel.ProxyServer.Port;
            // Captured by the lambda and set only if Ping throws. It is examined after
            // ShowWaitProgress returns.
            Exception exception = null;
            var applicationInfo = new ClientApplicationInfo
            {
                Version = Kernel.ApplicationService.Version,
                ApplicationPlatform = Kernel.ApplicationService.Descriptor.ClientPlatform,
                ApplicationSource = Kernel.ApplicationService.Descriptor.ClientApplication
            };

            // The port is passed as a nullable int that always holds a value here.
            var serverManagementClient = new Business.ProxyServer.ServerManagementClient(applicationInfo, host, new int?(port));

            // Exceptions from Ping are caught inside the lambda and stored, so they do not
            // propagate out of the progress call.
            Kernel.UIService.ShowWaitProgress(Resources.ConnectionTestProgress, () =>
            {
                try
                {
                    serverManagementClient.Ping();
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
            }, null);

            if (exception == null)
            {
                Kernel.UIService.ShowMessage(MsgResources.ConnectionSuccessful);
                return;
            }
            // The failure text is the generic message plus a newline and the exception's own
            // message.
            bool kc = Kernel.UIService.ShowErrorMessage(MsgResources.ConnectionFailed + Environment.NewLine + exception.Message, false);
        }
        #endregion


        #endregion

        #region Methods

        public ProxyServerConnectionSettingsView View
        {
            get { return (ProxyServerConnectionSettingsView) base.View; }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // 8999 is both the default and its label, and OnBeforeOKClick falls back to the same
            // value.
            this.psPortSelector.DefaultPort = 8999;
            this.psPortSelector.DefaultPortLabel = 8999;

            // ConnectionModel and its ProxyServer must be non-null here, or this line throws
            // NullReferenceException.
            this.psPortSelector.Bind("View".ToNSString(), this.ConnectionModel.ProxyServer, "View", ObjectHelper.NSDictionaryEmpty);
        }

        /// <summary>
        /// Checks run in order: base validation, then a required host, then port normalization. For
        /// example, a port of 0 or -5 becomes 8999 while 3389 is kept, and a null or empty host
        /// shows an error and returns false.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if (string.IsNullOrEmpty(this.ConnectionModel.ProxyServer.Host))
            {
                var kc = Kernel.UIService.ShowErrorMessage(MsgResources.TheServerNameIsRequired, false);
                return false;
            }

            if (this.ConnectionModel.ProxyServer.Port <= 0)
            {
                this.ConnectionModel.ProxyServer.Port = 8999;
            }

            return true;
        }

        /// <summary>
        /// Disposes the port selector outlet and nulls it, skipping it if it was never connected.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (this.psPortSelector != null)
            {
                this.psPortSelector.Dispose();
                this.psPortSelector = null;
            }
        }

        #endregion

    }
}
