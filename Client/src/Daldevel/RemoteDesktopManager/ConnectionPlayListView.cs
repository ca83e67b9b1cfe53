/*
 * Registers a view type for the connection play list with no outlets or behavior of its own; its
 * two constructors pass the native handle or coder to BaseView.
 */
using System;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataModels;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Player;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Resources;
using Daldevel.Resources;
using Daldevel.Utils;
using Daldevel.Utils.Mac;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager {
	[Register("ConnectionPlayListView")]
	public class ConnectionPlayListView : BaseView {
		public ConnectionPlayListView (IntPtr handle) : base (handle) {
		}

		[Export("initWithCoder:")]
		public ConnectionPlayListView(NSCoder coder) : base(coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
