/*
 * An AppKit view registered as SecurityProviderView that only forwards its native handle or
 * archive to Client.BaseView.
 */
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("SecurityProviderView")]
	public class SecurityProviderView : Client.BaseView
	{
		public SecurityProviderView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SecurityProviderView (NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
