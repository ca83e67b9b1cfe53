/*
 * A custom AppKit view that fills itself with the accent colour while the mouse pointer is inside
 * its bounds, and with clear colour otherwise. UpdateTrackingAreas puts a tracking rectangle over
 * the visible area so that entry and exit events arrive. Entering turns on mouse-moved events for
 * the window and makes the view first responder, so each move re-tests the pointer and sets the
 * highlight. Exiting, or a new tracking pass, turns mouse-moved events off and clears the
 * highlight.
 */
using AppKit;
using Client;
using Foundation;
using ObjCRuntime;
using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
    [Register("FavoriteMenuItemView")]
    public class FavoriteMenuItemView : BaseView
    {
        private bool highlighted;
        /// <summary>
        /// Zero means no tracking rectangle is registered yet, so nothing is removed on the first
        /// update.
        /// </summary>
        private nint trackingTag;

        public FavoriteMenuItemView(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public FavoriteMenuItemView(NSCoder coder) : base(coder)
        {
        }

        public override void DrawRect(CoreGraphics.CGRect dirtyRect)
        {
            base.DrawRect(dirtyRect);

            if (highlighted)
            {
                NSColor.ControlAccent.Set();
            }
            else
            {
                NSColor.Clear.Set();
            }

            NSBezierPath.FillRect(dirtyRect);
        }

        public override void MouseEntered(NSEvent theEvent)
        {
            if (Window != null)
            {
                Window.AcceptsMouseMovedEvents = true;
                Window.MakeFirstResponder(this);
            }

            DisplayIfNeeded();
        }

        public override void MouseExited(NSEvent theEvent)
        {
            if (Window != null)
            {
                Window.AcceptsMouseMovedEvents = false;
            }

            highlighted = false;
            NeedsDisplay = true;
        }

        public override void MouseMoved(NSEvent theEvent)
        {
            var location = theEvent.LocationInWindow;
            // Passing null converts the bounds to window coordinates, so they can be compared with
            // the event's window location.
            var rect = ConvertRectToView(Bounds, null);
            highlighted = rect.Contains(location);

            NeedsDisplay = true;
        }

        public override void UpdateTrackingAreas()
        {
            ResetCursorRects();
            if (trackingTag != 0)
            {
                RemoveTrackingRect(trackingTag);
            }

            trackingTag = AddTrackingRect(VisibleRect(), this, 0, false);

            if (Window != null)
            {
                Window.AcceptsMouseMovedEvents = false;
            }

            highlighted = false;
            NeedsDisplay = true;
        }
    }
}
