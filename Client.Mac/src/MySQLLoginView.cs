/*
 * Native-backed view for the MySQL login prompt; both constructors only pass the native handle or
 * coder to the base view.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("MySQLLoginView")]
	public partial class MySQLLoginView : BaseView
	{
		public MySQLLoginView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public MySQLLoginView(NSCoder coder) : base(coder)
		{
		}
	}
}
