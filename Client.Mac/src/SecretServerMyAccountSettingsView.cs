/*
 * Registered view class for the Secret Server account settings nib; it adds nothing beyond the two
 * native constructors.
 */
using System;
using AppKit;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SecretServerMyAccountSettingsView")]
	public class SecretServerMyAccountSettingsView : BaseView
	{
		#region Constructors

		public SecretServerMyAccountSettingsView(nint handle) : base(handle) { }

		[Export ("initWithCoder:")]
		public SecretServerMyAccountSettingsView(NSCoder coder) : base(coder) { }

		#endregion

		private void ReleaseDesignerOutlets()
		{
		}
    }
}
