/*
 * Draws a header background in the default background color, with a separator line along y = 0.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionHeaderView")]
    public class ConnectionHeaderView : BaseView
    {
        public ConnectionHeaderView(IntPtr handle) : base(handle)
        {
        }
        
        [Export("initWithCoder:")]
        public ConnectionHeaderView(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Fills only the dirty rect with the background, then strokes the separator across the
        /// full bounds width. A line width of 0 draws the thinnest line the device can render.
        /// </summary>
        public override void DrawRect(CGRect dirtyRect)
        {
            // The CGContext is disposed after the fill, before the separator is drawn through
            // NSBezierPath.
            using (var context = NSGraphicsContext.CurrentContext.GetCGContext())
            {
                context.SetFillColor(ColorConstants.DefaultBackground.CGColor);
                context.FillRect(dirtyRect);

            }

            // Set stroke color
            ColorConstants.Separator.SetStroke();
            // Set line width
            NSBezierPath.DefaultLineWidth = 0;
            // Draw line
            NSBezierPath.StrokeLine(new CGPoint(Bounds.X, 0), new CGPoint(Bounds.X + Bounds.Width, 0));
        }
    }
}
