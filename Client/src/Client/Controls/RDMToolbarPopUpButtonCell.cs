/*
 * Segmented cell drawn as a pop-up toolbar button: after the normal segment drawing, a small
 * triangle is painted into an 8x6 image with a dark, mostly opaque fill and drawn etched near the
 * cell's corner. Momentary tracking keeps segments from staying selected after a click.
 */
using AppKit;
using CoreGraphics;

using Daldevel.RemoteDesktopManager;

namespace Client.Controls
{
    public class RDMToolbarPopUpButtonCell : NSSegmentedCell
    {
        #region Constructors

        public RDMToolbarPopUpButtonCell() : base()
        {
            TrackingMode = NSSegmentSwitchTracking.Momentary;
        }

        #endregion

        #region Method

        public override void DrawWithFrame(CGRect cellFrame, NSView inView)
        {
            base.DrawWithFrame(cellFrame, inView);

            NSImage arrowImage = new NSImage(new CGSize(8f, 6f));
            arrowImage.LockFocus();
            // Example: a cell frame of (0, 0, 40, 24) gives an arrow rect at (30, 18, 8, 6), two
            // points in from the right edge.
            CGRect mainFrame = new CGRect(cellFrame.Right - 10, cellFrame.Bottom - 6, 8, 6);
            NSBezierPath arrowPath = new NSBezierPath();
            arrowPath.MoveTo(new CGPoint(4f, 6f));
            arrowPath.LineTo(new CGPoint(0f, 0f));
            arrowPath.LineTo(new CGPoint(8f, 0f));
            arrowPath.ClosePath();
            NSColor.FromDeviceWhite(0.078431375f, 0.9f).SetFill();
            arrowPath.Fill();
            arrowImage.UnlockFocus();

            arrowImage.DrawEtchedInRect(mainFrame);
        }
        #endregion
    }
}
