/*
 * Defines a view type that is exposed to the Objective-C runtime as "DropBoxAdvancedTabView", so
 * it can be created from a native handle or by unarchiving.
 */
using System;

using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("DropBoxAdvancedTabView")]
    public class DropBoxAdvancedTabView : Client.BaseView
    {
        public DropBoxAdvancedTabView(IntPtr handle) : base(handle)
        {
        }

        [Export ("initWithCoder:")]
        public DropBoxAdvancedTabView(NSCoder coder) : base(coder)
        {
        }
    }
}
