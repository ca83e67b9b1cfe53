/*
 * Exposes this view type to Objective-C under its own name, so it can be created from a native
 * handle or decoded from a nib.
 */
using System;

using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BatchActionSelectionView")]
    public class BatchActionSelectionView : Client.BaseView {
        public BatchActionSelectionView(IntPtr handle) : base(handle) {}
        [Export("initWithCoder:")]
        public BatchActionSelectionView(NSCoder coder) : base(coder) {}

        void ReleaseDesignerOutlets () {}
    }
}
