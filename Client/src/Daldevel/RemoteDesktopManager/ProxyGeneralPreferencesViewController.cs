/*
 * Preferences page for the proxy web server. It loads the ProxyGeneralPreferencesView nib, shows
 * the standard general-preferences icon, and binds its port selector to the model's ProxyWebServer
 * value.
 */
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ProxyGeneralPreferencesViewController")]
    public class ProxyGeneralPreferencesViewController : BasePreferencesViewController
    {
        [Export("initWithCoder:")]
        public ProxyGeneralPreferencesViewController(NSCoder coder) : base(coder) { }
        public ProxyGeneralPreferencesViewController() : base("ProxyGeneralPreferencesView") { }


        public override NSImage Icon
        {
            get
            {
                return NSImage.ImageNamed(Client.AppkitConstants.NSImageNamePreferencesGeneral);
            }
        }

        /// <summary>
        /// Typed shortcut to base.View; the cast throws if the loaded view is of another type.
        /// </summary>
        public ProxyGeneralPreferencesView View
        {
            get
            {
                return (ProxyGeneralPreferencesView)base.View;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // No binding options are passed, so default binding behaviour applies.
            psPort.Bind(nameof(psPort.Value), Model, nameof(Model.ProxyWebServer), null);
        }

        protected override void Initialize()
        {
            Title = Properties.UIResources.butProxyWeb;
            base.Initialize();
        }

        [Outlet]
        Client.Controls.PortSelectorView psPort { get; set; }

        /// <summary>
        /// Disposes the port outlet and sets it to null; the null check makes repeated calls
        /// harmless.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (psPort != null)
            {
                psPort.Dispose();
                psPort = null;
            }
        }
    }
}
