/*
 * Defines an AppKit view with no behaviour beyond BaseView, registered with the Objective-C
 * runtime under its class name and built either from an existing native handle or from an archive.
 */
using System;
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Views;
using Daldevel.RemoteDesktopManager.Utils;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Views.Shapes;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EmbeddedRemoteSharesView")]
	public class EmbeddedRemoteSharesView : BaseView
	{
		public EmbeddedRemoteSharesView(nint handle) : base(handle)
		{
		}
		[Export("initWithCoder:")]
		public EmbeddedRemoteSharesView(NSCoder coder) : base(coder)
		{
		}
	}
}
