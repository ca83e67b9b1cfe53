/*
 * Button cell that gives the toolbar button its custom look: no bezel except a fill while pressed,
 * an image placed beside the title or centred when there is none, and a title nudged one point
 * while pressed.
 */
using Foundation;
using AppKit;
using CoreGraphics;

namespace Client.Controls
{
    public class RDMToolbarButtonCell : NSButtonCell
    {
        #region Constructors

        public RDMToolbarButtonCell() : base()
        {
            
        }

        #endregion

        #region Method

        public override void DrawBezelWithFrame(CGRect frame, NSView controlView)
        {
            NSBezierPath path = NSBezierPath.FromRect(frame);

            // Only a highlighted cell fills its frame with the clicked colour; otherwise no bezel
            // is drawn at all.
            if (Highlighted)
            {
                ColorConstants.ClickedRDMToolbarButton.SetFill();
                path.Fill();
            }
        }

        public override void DrawImage(NSImage image, CGRect frame, NSView controlView)
        {
            CGSize imageSize = image.Size;
            CGRect newFrame;

            // With a title the image sits RDMToolbar.ImagePosition points in from the left, or
            // from the right for ImageRight; without one it is centred. Positions come from
            // controlView's frame, not the frame passed in. Example: a 32x24 view, a 16x16 image
            // and no title give a frame at (8, 4).
            if (AttributedTitle.ToString() != string.Empty)
            {
                if (ImagePosition == NSCellImagePosition.ImageRight)
                {
                    newFrame = new CGRect(controlView.Frame.Width - imageSize.Width - RDMToolbar.ImagePosition,
                                                (controlView.Frame.Height - imageSize.Height) / 2,
                                                imageSize.Width,
                                                imageSize.Height);
                }
                else
                {
                    newFrame = new CGRect(RDMToolbar.ImagePosition,
                                            (controlView.Frame.Height - imageSize.Height) / 2,
                                            imageSize.Width,
                                            imageSize.Height);
                }
            }
            else
            {
                newFrame = new CGRect((controlView.Frame.Width - imageSize.Width) / 2,
                                         (controlView.Frame.Height - imageSize.Height) / 2,
                                         imageSize.Width,
                                         imageSize.Height);
            }

            base.DrawImage(image, newFrame, controlView);
        }

        public override CGRect DrawTitle(NSAttributedString title, CGRect frame, NSView controlView)
        {
            if (Highlighted)
            {
                // A highlighted title is shifted one point along Y to look pressed.
                frame.Location = new CGPoint(frame.Left, frame.Y + 1);
            }

            title.DrawString(frame, NSStringDrawingOptions.UsesLineFragmentOrigin | NSStringDrawingOptions.UsesFontLeading);

            return frame;
        }
        #endregion
    }
}
