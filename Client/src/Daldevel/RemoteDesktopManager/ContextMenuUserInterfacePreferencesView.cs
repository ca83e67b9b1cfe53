/*
 * A view class registered with the Objective-C runtime under its own name, adding nothing beyond
 * the two native construction paths of BaseView.
 */
using System;
using AppKit;
using Foundation;
using ObjCRuntime;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ContextMenuUserInterfacePreferencesView")]
    public class ContextMenuUserInterfacePreferencesView : BaseView
	{
        public ContextMenuUserInterfacePreferencesView(IntPtr handle) : base(handle) { }
        [Export("initWithCoder:")]
        public ContextMenuUserInterfacePreferencesView(NSCoder coder) : base(coder) { }
    }
}
