namespace Daldevel.RemoteDesktopManager {
	using System;

	using Foundation;
	using AppKit;
	using ObjCRuntime;
	using Client;
	using Client.Controls;

	[Register ("PasswordStateMyAccountSettingsView")]
	public partial class PasswordStateMyAccountSettingsView : BaseView {
		#region Octo Generated Base Class

		public PasswordStateMyAccountSettingsView (nint handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public PasswordStateMyAccountSettingsView (NSCoder coder) : base (coder)
		{
		}
		#endregion
	}
}
