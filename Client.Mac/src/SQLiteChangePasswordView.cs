/*
 * Root view type for the SQLite change-password screen, registered so nib loading can create it;
 * it has no outlets.
 */
using System;
using Client;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SQLiteChangePasswordView")]
	public class SQLiteChangePasswordView : BaseView
	{
		public SQLiteChangePasswordView (nint handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SQLiteChangePasswordView (NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
