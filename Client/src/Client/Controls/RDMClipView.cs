/*
 * Clip view that, while AnchorTop is on, shifts the bounds origin down by the spare height
 * whenever the document is no taller than the visible area, so the spare space ends up below the
 * document.
 */
using CoreGraphics;
using Foundation;

namespace Client.Controls
{
    [Register("RDMClipView")]
    public class RDMClipView : AppKit.NSClipView
    {
        private bool anchorTop = true;

        public RDMClipView(CGRect frame) : base(frame)
        {
        }

        public RDMClipView(NSCoder coder) : base(coder)
        {
        }

        protected internal RDMClipView(System.IntPtr handle) : base(handle)
        {
        }

        protected RDMClipView(NSObjectFlag t) : base(t)
        {
        }

        public bool AnchorTop
        {
            get
            {
                return this.anchorTop;
            }

            set
            {
                this.anchorTop = value;
            }
        }

        public override CGRect ConstrainBoundsRect(CGRect proposedBounds)
        {
            var constrained = base.ConstrainBoundsRect(proposedBounds);

            if (!this.AnchorTop)
            {
                return constrained;
            }

            if (this.DocumentView == null)
            {
                return constrained;
            }

            var docFrame = this.DocumentView.Frame;

            // Example: a proposed height of 500 over a document 300 high lowers Y by 200. A taller
            // document gets the base result unchanged.
            if (proposedBounds.Height >= docFrame.Height)
            {
                constrained.Y = constrained.Y - (proposedBounds.Height - docFrame.Height);
            }

            return constrained;
        }
    }
}
