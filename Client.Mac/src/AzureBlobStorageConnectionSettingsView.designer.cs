using System;
using AppKit;
using Foundation;
using CoreGraphics;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("AzureBlobStorageConnectionSettingsView")]
	public class AzureBlobStorageConnectionSettingsView : BaseView
	{
		public AzureBlobStorageConnectionSettingsView(IntPtr handle) : base(handle)
		{
		}
        
        [Export("initWithCoder:")]
		public AzureBlobStorageConnectionSettingsView(NSCoder coder) : base(coder)
        {
        }

		void ReleaseDesignerOutlets()
		{
		}
	}
}
