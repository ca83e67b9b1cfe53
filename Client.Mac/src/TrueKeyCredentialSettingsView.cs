/*
 * Registers the view class behind the TrueKey credential settings editor so its nib can create it;
 * it has no behavior of its own.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using Client;
	using Foundation;

	[Register("TrueKeyCredentialSettingsView")]
	public class TrueKeyCredentialSettingsView : BaseView
	{
		public TrueKeyCredentialSettingsView(IntPtr handle) : base(handle)
		{
		}
		
		[Export("initWithCoder:")]
		public TrueKeyCredentialSettingsView(NSCoder coder) : base(coder)
		{
		}
	}
}
