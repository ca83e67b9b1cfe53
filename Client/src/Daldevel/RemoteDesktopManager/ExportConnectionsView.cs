/*
 * Registers the view class for the export connections screen so a nib can create it through its
 * handle or coder constructor; it adds nothing beyond BaseView.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ExportConnectionsView")]
	public class ExportConnectionsView : BaseView
	{
		public ExportConnectionsView(IntPtr handle)
				: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ExportConnectionsView(NSCoder coder)
				: base(coder)
		{
		}

	}
}
