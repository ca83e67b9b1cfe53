namespace Daldevel.RemoteDesktopManager
{
	using System;
	using AppKit;
	using Foundation;
	using CoreGraphics;

	using Daldevel.UIGrid;
	using RemoteDesktopManager.Business;
	using RemoteDesktopManager.AddOn;
using Daldevel.Proxy;
    using Daldevel.FreeRDP.Wrapper;

    [RegisterAttribute("ConnectionVPNAdvancedSettingsView")]
    public class ConnectionVPNAdvancedSettingsView : Client.BaseView
    {
		public ConnectionVPNAdvancedSettingsView (IntPtr handle) : base (handle)
		{
		}

		[Foundation.Export("initWithCoder:")]
        public ConnectionVPNAdvancedSettingsView (Foundation.NSCoder coder) : base (coder)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }

    [RegisterAttribute("ConnectionWakeOnLanToolsView")]
    public class ConnectionWakeOnLanToolsView : Client.BaseView
	{
		public ConnectionWakeOnLanToolsView (IntPtr handle) : base (handle)
		{
		}

		[Foundation.Export("initWithCoder:")]
        public ConnectionWakeOnLanToolsView (Foundation.NSCoder coder) : base (coder)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }

    [RegisterAttribute("ConnectionMetaInformationView")]
    public class ConnectionMetaInformationView : Client.BaseView
	{
		public ConnectionMetaInformationView (IntPtr handle) : base (handle)
		{
		}

		[Foundation.Export("initWithCoder:")]
        public ConnectionMetaInformationView (Foundation.NSCoder coder) : base (coder)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
