/*
 * Empty view subclass registered with the Objective-C runtime for the PMPro credential settings
 * interface file.
 */
using System;
using Foundation;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PMProCredentialSettingsView")]
	public class PMProCredentialSettingsView : BaseView
	{
		#region Constructor
		public PMProCredentialSettingsView(IntPtr handle) : base(handle)
		{
		}
		[Export("initWithCoder:")]
		public PMProCredentialSettingsView(NSCoder coder) : base(coder)
		{
		}
		#endregion
	}
}
