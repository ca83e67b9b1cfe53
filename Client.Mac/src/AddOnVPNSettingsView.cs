/*
 * Exposes the add-on VPN settings view to the Objective-C runtime, so it can be loaded from a nib.
 */
using System;
using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;

namespace Daldevel.RemoteDesktopManager
{


	[Register("AddOnVPNSettingsView")]
	public class AddOnVPNSettingsView : BaseView
	{
		public AddOnVPNSettingsView(IntPtr handle) : base(handle){
		}

		/// <summary>
		/// Exporting initWithCoder: lets the runtime build this view when a nib unarchives it.
		/// </summary>
		[Export("initWithCoder:")]
		public AddOnVPNSettingsView(NSCoder coder) : base(coder){
		}

		private void ReleaseDesignerOutlets()
		{
		}


	}

}
