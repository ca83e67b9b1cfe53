/*
 * Preferences page for proxy settings. It shows the general preferences icon and takes its title
 * from a UI resource. Once its interface is loaded, it binds the port selector's input value to
 * the model's DefaultProxyPort.
 */
using AppKit;
using Foundation;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Client.Mac.PasswordManagement;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ProxyGeneralPreferencesViewController")]
    public class ProxyGeneralPreferencesViewController : BasePreferencesViewController
    {
        [Export("initWithCoder:")]
        public ProxyGeneralPreferencesViewController(NSCoder coder) : base(coder)
        {
        }

        public ProxyGeneralPreferencesViewController() : base("ProxyGeneralPreferencesView")
        {
        }

        public override NSImage Icon => NSImage.ImageNamed(AppkitConstants.NSImageNamePreferencesGeneral);

        new public ProxyGeneralPreferencesView View => (ProxyGeneralPreferencesView)base.View;

        [Outlet]
        private PortSelectorView psPort { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // The binding follows base setup, so the port selector reads and writes the model's
            // default proxy port directly, with no manual copying.
            this.psPort.Bind("InputValue", this.Model, "DefaultProxyPort");
        }
        

        protected override void Initialize()
        {
            // The page title is set before base initialization, so any base logic that reads Title
            // sees this value.
            this.Title = UIResources.butProxyWeb;
            base.Initialize();
        }

        /// <summary>
        /// Disposes the port selector once and clears it, so a repeated call does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (psPort != null)
            {
                psPort.Dispose();
                psPort = null;
            }
        }
    }
}
