/*
 * An AppKit view registered with the Objective-C runtime under its class name, created either from
 * a native handle or from a nib, with no managed resources to release.
 */
using System;

using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;

using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RDMOBackupHistoryView")]
	public class RDMOBackupHistoryView : BaseView
	{
		public RDMOBackupHistoryView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public RDMOBackupHistoryView(NSCoder coder) : base(coder)
		{
		}

		public override void DisposeManaged()
		{			
		}
	}
}
