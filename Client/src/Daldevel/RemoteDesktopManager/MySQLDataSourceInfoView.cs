/*
 * Registers an empty Client.BaseView subclass so that Objective-C can create it by name.
 */
using System;

using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("MySQLDataSourceInfoView")]
	public class MySQLDataSourceInfoView : Client.BaseView
	{
		/// <summary>
		/// Wraps an existing native instance through its handle.
		/// </summary>
		public MySQLDataSourceInfoView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public MySQLDataSourceInfoView (NSCoder coder) : base (coder)
		{
		}
	}
}
