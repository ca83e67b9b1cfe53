/*
 * AppKit view registered as SmsAuthenticatorConfigurationView over BaseView; its controller does
 * the work, and it has no outlets to release.
 */
using Client;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{

	[Register("SmsAuthenticatorConfigurationView")]
	public class SmsAuthenticatorConfigurationView : BaseView
	{
		public SmsAuthenticatorConfigurationView(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public SmsAuthenticatorConfigurationView(NSCoder coder) : base(coder) { }

		void ReleaseDesignerOutlets()
		{
		}
	}
}
