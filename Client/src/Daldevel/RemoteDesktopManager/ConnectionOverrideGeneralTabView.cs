/*
 * Defines a registered native view for the general override tab, with only the handle and coder
 * constructors forwarded to BaseView.
 */
using System;
using Foundation;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("ConnectionOverrideGeneralTabView")]
	public class ConnectionOverrideGeneralTabView : BaseView
	{
		public ConnectionOverrideGeneralTabView (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public ConnectionOverrideGeneralTabView (NSCoder coder) : base (coder)
		{
		}
	}
}
