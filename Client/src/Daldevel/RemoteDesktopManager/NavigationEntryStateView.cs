/*
 * A native view registered as NavigationEntryStateView. It adds nothing to BaseView, and its
 * constructors only pass on the native handle or the NSCoder used when it is loaded from an
 * interface file.
 */
using AppKit;
using Foundation;
using System;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("NavigationEntryStateView")]
    public class NavigationEntryStateView : BaseView
    {
        public NavigationEntryStateView(nint handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public NavigationEntryStateView(NSCoder coder) : base(coder)
        {

        }
    }
}
