/*
 * Native-registered AppKit tab view whose handle and coder constructors pass straight to BaseView,
 * adding no behaviour.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RDMOConnectionTabView")]
    public class RDMOConnectionTabView : BaseView
    {
		public RDMOConnectionTabView(IntPtr handle): base (handle) {}

		[Export ("initWithCoder:")]
		public RDMOConnectionTabView(NSCoder coder): base (coder) {}

	}
}
