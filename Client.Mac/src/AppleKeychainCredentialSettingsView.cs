/*
 * An AppKit view registered with the Objective-C runtime under its class name so a nib can create
 * it; it adds no behaviour or outlets to BaseView.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("AppleKeychainCredentialSettingsView")]
	public class AppleKeychainCredentialSettingsView : BaseView
	{
		#region Constructors

		public AppleKeychainCredentialSettingsView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public AppleKeychainCredentialSettingsView(NSCoder coder) : base(coder)
		{
		}

		#endregion Constructors

		void ReleaseDesignerOutlets()
		{
		}
	}
}
