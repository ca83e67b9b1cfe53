/*
 * The view class for the SQLite maintenance tab, registered under its Objective-C name so the nib
 * can create it from a handle or by decoding; apart from an empty private CleanUp, it adds nothing
 * to BaseView.
 */
using System;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SQLiteMaintenanceTabView")]
	public class SQLiteMaintenanceTabView : BaseView
	{
		public SQLiteMaintenanceTabView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SQLiteMaintenanceTabView(NSCoder coder) : base(coder)
		{
		}

		private void CleanUp ()
		{
		}
	}
}
