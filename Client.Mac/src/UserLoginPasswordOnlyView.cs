/*
 * Declares a view class registered with the runtime so a nib can instantiate it from a native
 * handle or a coder.
 */
using Foundation;
using AppKit;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("UserLoginPasswordOnlyView")]
	public class UserLoginPasswordOnlyView : Client.BaseView
	{
		public UserLoginPasswordOnlyView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public UserLoginPasswordOnlyView (NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
