/*
 * Root view type for the SQL Server login controller, registered so nib loading can create it;
 * there are no outlets to release.
 */
using System;
using Client;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SQLServerLoginView")]
	public class SQLServerLoginView : BaseView
	{
		public SQLServerLoginView(nint handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SQLServerLoginView(NSCoder coder) : base(coder)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
