/*
 * Exposes this view type to Objective-C under its own name, so it can be created from a native
 * handle or decoded from a nib.
 */
using System;

using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register("MultiSelectTodoStatusView")]
    public class MultiSelectTodoStatusView : Client.BaseView {
        public MultiSelectTodoStatusView(IntPtr handle) : base (handle) {}
        [Export("initWithCoder:")]
        public MultiSelectTodoStatusView(NSCoder coder) : base (coder) {}

        void ReleaseDesignerOutlets () {}
    }
}
