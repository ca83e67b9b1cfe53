/*
 * Registers a BaseView subclass as SQLiteLoginView so nib loading can build it through its handle
 * or coder constructor.
 */
using AppKit;
using Client;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SQLiteLoginView")]
	public class SQLiteLoginView : BaseView
	{
		public SQLiteLoginView(nint handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SQLiteLoginView(NSCoder coder) : base(coder)
		{
		}

		private void ReleaseDesignerOutlets()
		{
		}
	}
}
