/*
 * Preferences page for the remote tools proxy server, where the user sets the host and port and
 * can test the connection. At AwakeFromNib the port selector is bound to the model, and the
 * controller starts observing its view's window. Each window change gives the port selector the
 * current parent window. Release removes that observer, but only when the base release succeeds.
 * The browse action writes the chosen host to the model, and the test action pings the configured
 * server inside a wait dialog before reporting the outcome.
 */
using Foundation;
using AppKit;
using System;
using Daldevel;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business;
using RemoteDesktopManager.Mac;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business.Settings.Presentation;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RemoteToolsToolsPreferencesViewController")]
    public class RemoteToolsToolsPreferencesViewController : BasePreferencesViewController
    {
        [Export("initWithCoder:")]
        public RemoteToolsToolsPreferencesViewController(NSCoder coder) : base(coder) { }
        /// <summary>
        /// Passes the name RemoteToolsToolsPreferencesView to the base constructor, matching the
        /// registered view class.
        /// </summary>
        public RemoteToolsToolsPreferencesViewController() : base("RemoteToolsToolsPreferencesView") { }

        #region Outlets

        /// <summary>
        /// Port selector from the nib; AwakeFromNib binds it to the model, and
        /// ReleaseDesignerOutlets disposes it.
        /// </summary>
        [Outlet]
        PortSelectorView psPort { get; set; }

        #endregion

        #region Properties

        public override NSImage Icon
        {
            get
            {
                return RemoteDesktopManager.Managers.ImageResources.PreferencesToolboxLarge;
            }
        }

        /// <summary>
        /// Hides the base View with a typed cast, which throws if the base view is of another
        /// class.
        /// </summary>
        public new RemoteToolsToolsPreferencesView View
        {
            get { return (RemoteToolsToolsPreferencesView)base.View; }
        }

        #endregion

        #region Life cycle

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The default port and its displayed label are kept at the same value.
            psPort.DefaultPort = 8999;
            psPort.DefaultPortLabel = 8999;
            // Keeps the selector's PortValue in sync with the model's proxy server port, which
            // onTestConnectionClick reads back.
            psPort.Bind("PortValue", Model, ConnectionManagerModel.RemoteToolsCustomProxyServerPortProperty, ObjectHelper.NSDictionaryEmpty);

            // Observing the view's window key makes ObserveValue run whenever the view is placed
            // in or taken out of a window. It must stay paired with the RemoveObserver call in
            // Release.
            View.AddObserver(this, "window", NSKeyValueObservingOptions.New, IntPtr.Zero);
        }

        public override void ObserveValue(NSString keyPath, NSObject control, NSDictionary change, IntPtr context)
        {
            // Only window changes on this controller's own view are handled here; every other
            // notification goes on to the base class.
            if (keyPath == "window")
            {
                if (control == View)
                {
                    // When the view leaves its window, Window is null, so the parent window is
                    // cleared as well.
                    psPort.PortGeneratorParentWindow = View.Window?.ToIWindow();
                    return;
                }
            }
            base.ObserveValue(keyPath, control, change, context);
        }

        public override bool Release()
        {
            // If the base release fails, the observer stays registered and false is passed back to
            // the caller.
            if (!base.Release())
            {
                return false;
            }

            // Without this, the view would go on notifying this controller after it has been
            // released.
            View.RemoveObserver(this, "window", IntPtr.Zero);

            return true;
        }

        #endregion

        #region Initialization

        protected override void Initialize()
        {
            // The title is set before base.Initialize runs, so it is already in place during that
            // call.
            this.Title = UIResources.gbRemoteTools;

            base.Initialize();
        }

        #endregion

        #region Events

        [Action("butBrowseComputerClick:")]
        void evButtonBrowseComputer(Foundation.NSObject sender)
        {
            var res = Kernel.UIService.SelectHost(View.Window?.ToIWindow());
            // A null result leaves the current host unchanged.
            if (res != null)
            {
                Model.RemoteToolsCustomProxyServerHost = res;
            }
        }

        [Action("butTestConnectionClick:")]
        void onTestConnectionClick(Foundation.NSObject sender)
        {
            // Host and port are read once, so the ping uses the values as they were at the click.
            var host = Model.RemoteToolsCustomProxyServerHost;
            var port = Model.RemoteToolsCustomProxyServerPort;
            // The ping runs inside the delegate, so any failure is stored here. The check after
            // ShowWaitProgress relies on the delegate having run by the time that call returns.
            Exception exception=null;
            var info = new Business.ClientApplicationInfo
            {
                Version = Kernel.ApplicationService.Version,
                ApplicationPlatform = Kernel.ApplicationService.Descriptor.ClientPlatform,
                ApplicationSource = Kernel.ApplicationService.Descriptor.ClientApplication
            };

            var proxy = new Daldevel.RemoteDesktopManager.Business.ProxyServer.ServerManagementClient(info, host, port);

            Kernel.UIService.ShowWaitProgress("", () =>
            {
                try
                {
                    // Every exception is caught, so a failed ping becomes an error message rather
                    // than propagating.
                    proxy.Ping();
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
            }, View.Window?.ToIWindow());
            
            if (exception == null)
            {
                Kernel.UIService.ShowMessage(MsgResources.ConnectionSuccessful, View.Window?.ToIWindow());

            }
            else
            {
                // Shows the ConnectionFailed text followed by a new line and the exception's own
                // message.
                var b = Kernel.UIService.ShowErrorMessage(MsgResources.ConnectionFailed + Environment.NewLine + exception.Message, View.Window?.ToIWindow(), false);

            }
        }

        #endregion
        #region Dispose

        void ReleaseDesignerOutlets()
        {
            // The null check and reset make repeat calls harmless.
            if (psPort != null)
            {
                psPort.Dispose();
                psPort = null;
            }
        }
        #endregion

    }
}
