/*
 * Backs the Wake-on-LAN tools page of a connection. When the nib loads, its port selector is bound
 * to the connection model's "wakeOnLANPort" key and given a default port of 7. Releasing the
 * designer outlets disposes that selector.
 */
using System;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionWakeOnLanToolsViewController")]
    public class ConnectionWakeOnLanToolsViewController : ConnectionModelViewController
    {
        public ConnectionWakeOnLanToolsViewController (IntPtr handle) : base (handle)
		{
		}
        [Export("initWithCoder:")]
        public ConnectionWakeOnLanToolsViewController(NSCoder coder) : base(coder)
        {
        }

        public ConnectionWakeOnLanToolsViewController() : base("ConnectionWakeOnLanToolsView")
        {
        }

        [Outlet]
        private PortSelectorView psPort { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (psPort != null)
            {
                psPort.Dispose();
                psPort = null;
            }
        }

        public ConnectionWakeOnLanToolsView View { get { return (ConnectionWakeOnLanToolsView)base.View; } }


        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The selector's "port" binding reads from and writes to the connection model, so no
            // separate save step for the port appears in this controller.
            this.psPort.Bind("port".ToNSString(), this.ConnectionModel, "wakeOnLANPort", ObjectHelper.NSDictionaryEmpty);
            this.psPort.DefaultPort = 7;
        }
    }
}
