/*
 * Custom AppKit view registered with the Objective-C runtime; its two constructors let it be
 * created from a native handle or decoded from a nib, adding no behavior.
 */
using System;

using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Client.Controls;
using Daldevel.UIGrid;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SelectExportModeView")]
	public class SelectExportModeView : BaseView
	{
        public SelectExportModeView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectExportModeView(NSCoder coder) : base(coder)
        {
        }
        
    }
}
