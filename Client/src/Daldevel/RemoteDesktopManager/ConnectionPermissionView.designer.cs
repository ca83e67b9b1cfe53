using System;
using System.Data.SqlTypes;
using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Localization;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("ConnectionPermissionView")]
	public class ConnectionPermissionView : BaseView, IFittedView
	{
		public ConnectionPermissionView (IntPtr handle) : base (handle) { }

		[Export("initWithCoder:")]
		public ConnectionPermissionView (NSCoder coder) : base (coder) { }

		void INIT_SEQUENCE_NAME ()
		{
		}
	}
}
