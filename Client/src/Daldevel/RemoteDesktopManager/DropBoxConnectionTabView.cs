/*
 * Defines a view type that is exposed to the Objective-C runtime as "DropBoxConnectionTabView", so
 * it can be created from a native handle or by unarchiving.
 */
using System;

using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("DropBoxConnectionTabView")]
    public class DropBoxConnectionTabView : Client.BaseView
    {
        public DropBoxConnectionTabView(IntPtr handle) : base(handle)
        {
        }

        [Export ("initWithCoder:")]
        public DropBoxConnectionTabView(NSCoder coder) : base(coder)
        {
        }
    }
}
