/*
 * An AppKit view that reports itself as flipped, so its origin is the top-left corner and y grows
 * downward; each constructor only passes through to BaseView.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;

namespace Client
{
    [Register("FlippedView")]
    public class FlippedView : BaseView
    {
        public override bool IsFlipped
        {
            get
            {
                return true;
            }
        }

        public FlippedView(IntPtr handle) : base (handle)
        { }

        [Export("initWithCoder:")]
        public FlippedView(NSCoder coder) : base (coder)
        { }

        public FlippedView(CGRect frameRect) : base (frameRect)
        { }

        public FlippedView()
        { }

    }
}
