/*
 * Exposes this view type to Objective-C under its own name, so AppKit can create it from a native
 * handle or decode it from a nib.
 */
using System;

using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedGlobalTodoListView")]
    public class EmbeddedGlobalTodoListView : Client.BaseView {
        public EmbeddedGlobalTodoListView (IntPtr handle) : base (handle) {}
        [Export("initWithCoder:")]
        public EmbeddedGlobalTodoListView (NSCoder coder) : base (coder) {}

        void ReleaseDesignerOutlets () {}
    }
}
