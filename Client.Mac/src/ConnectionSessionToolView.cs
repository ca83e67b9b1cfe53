/*
 * Registers a Cocoa view named ConnectionSessionToolView that has only the two native constructors
 * and adds nothing beyond BaseView.
 */
using System;
using CoreGraphics;
using Client;
using Foundation;
using AppKit;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Presenters;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionSessionToolView")]
    public partial class ConnectionSessionToolView : BaseView
    {
        public ConnectionSessionToolView (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public ConnectionSessionToolView(NSCoder coder) : base(coder)
		{
		}
	}
}
