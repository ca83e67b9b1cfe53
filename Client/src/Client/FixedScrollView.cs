using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace Client
{
    [Register("FixedScrollView")]
    public class FixedScrollView : NSScrollView
    {
        public FixedScrollView(CGRect frameRect) : base(frameRect)
        {
        }

        public FixedScrollView(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Wheel and trackpad events are swallowed here and never reach the next responder.
        /// </summary>
        public override void ScrollWheel(NSEvent theEvent)
        {
            // Do Nothing
        }
    }
}
