/*
 * Exposes this view type to Objective-C under its own name, so it can be created from a handle or
 * a nib.
 */
using System;

using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register("MultiSelectUsersView")]
    public class MultiSelectUsersView : Client.BaseView {
        public MultiSelectUsersView(IntPtr handle) : base(handle) {}
        [Export("initWithCoder:")]
        public MultiSelectUsersView(NSCoder coder) : base(coder) {}

        void ReleaseDesignerOutlets() {}
    }
}
