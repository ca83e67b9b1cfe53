/*
 * Cocoa view class for the SQLite advanced tab, registered by name so that nib loading can
 * construct it.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SQLiteAdvancedTabView")]
	public class SQLiteAdvancedTabView : BaseView
	{
		#region Constructors

		public SQLiteAdvancedTabView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SQLiteAdvancedTabView(NSCoder coder) : base(coder)
		{
		}

		#endregion
	}
}
