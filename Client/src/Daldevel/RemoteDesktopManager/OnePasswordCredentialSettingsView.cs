/*
 * Empty view class registered for nib loading; both constructors only forward to Client.BaseView
 * and there are no outlets to release.
 */
using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("OnePasswordCredentialSettingsView")]
	public class OnePasswordCredentialSettingsView : Client.BaseView
	{
		public OnePasswordCredentialSettingsView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public OnePasswordCredentialSettingsView (NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
