/*
 * A disabled, untitled button that serves as a panel background. It draws either as a standard
 * button or, in ribbon style, as a single border line whose colour follows whether its window is
 * key.
 */
using AppKit;
using CoreGraphics;

namespace Client.Controls
{
    public class LCDPanelView : NSButton
    {
        public enum LCDPanelViewStyle {
            Classic,
            Ribbon
        }

        LCDPanelViewStyle style;

        public LCDPanelView (CGRect frameRect) : base (frameRect)
        {
            CommonInit ();
        }

        public LCDPanelView (System.IntPtr handle) : base (handle)
        {
            CommonInit ();
        }

        public LCDPanelViewStyle Style {
            get {
                return style;
            }
            set {
                style = value;
            }
        }

        public override void DrawRect (CGRect dirtyRect)
        {
            if (Style == LCDPanelViewStyle.Classic) {
                base.DrawRect (dirtyRect);
            } else if (Style == LCDPanelViewStyle.Ribbon) {
                NSColor fillColor;
                // The colour is picked at draw time, so the line changes only when the view is
                // redrawn after its window gains or loses key status.
                if (Window.IsKeyWindow) {
                    fillColor = ColorConstants.Border;
                } else {
                    fillColor = ColorConstants.BorderUnfocused;
                }
                fillColor.SetFill ();
                // This is a 1-point line along the right edge of the bounds. Nothing else is
                // filled, so the rest of the panel stays transparent.
                NSBezierPath.FromRect (new CGRect (Bounds.X + Bounds.Width - 1, Bounds.Y, 1, Bounds.Height)).Fill ();
            }
        }

        void CommonInit ()
        {
            // Disabled and untitled, so clicks do nothing and any content comes from subviews.
            SetButtonType (NSButtonType.MomentaryLight);
            BezelStyle = NSBezelStyle.SmallSquare;
            Enabled = false;
            Title = string.Empty;
        }
    }
}
