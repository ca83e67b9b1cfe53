/*
 * Registers a BaseView subclass as MySQLLoginView so nib loading can build it through its handle
 * or coder constructor.
 */
using AppKit;
using Client;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register("MySQLLoginView")]
	public class MySQLLoginView : BaseView
	{
		public MySQLLoginView(nint handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public MySQLLoginView(NSCoder coder) : base(coder)
		{
		}

		private void ReleaseDesignerOutlets()
		{
		}
	}
}
