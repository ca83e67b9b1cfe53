/*
 * An NSView subclass registered as ShareeView that keeps one mouse enter and exit tracking area
 * matching its current bounds. The area is rebuilt each time AppKit asks the view to update its
 * tracking areas.
 */
using System;

using AppKit;

using CoreGraphics;

using Foundation;

namespace WaykSharee
{
    [Register ("ShareeView")]
    public class ShareeView : NSView
    {
        NSTrackingArea tracking;

        #region Constructors

        // Called when created from unmanaged code
        public ShareeView (IntPtr handle) : base (handle)
        {
        }

        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public ShareeView (NSCoder coder) : base (coder)
        {
        }

        #endregion

        public override void UpdateTrackingAreas ()
        {
            // The old area is removed first; otherwise areas for stale bounds would pile up on
            // each resize.
            if (tracking != null)
            {
                RemoveTrackingArea (tracking);
            }

            CGRect frame = Bounds;
            // ActiveAlways delivers events even when the app is inactive, and the view itself
            // receives MouseEntered and MouseExited.
            tracking = new NSTrackingArea (frame, NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveAlways, this, null);

            AddTrackingArea (tracking);
        }

        void ReleaseDesignerOutlets ()
        {
        }
    }
}
