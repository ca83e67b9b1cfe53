/*
 * A view that keeps a single mouse enter/exit tracking area sized to its current bounds, and holds
 * display settings for an embedded session: auto-scale, scaling value, host and a showing flag,
 * with view-only mode fixed to true.
 */
using AppKit;
using CoreGraphics;
using Core.Input;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    public class EmbeddedWaykView : RDMBaseView
    {
        private NSTrackingArea area;

        public EmbeddedWaykView() { }

        public EmbeddedWaykView(NSCoder coder) : base(coder) { }

        public EmbeddedWaykView(IntPtr handle) : base(handle) { }

        public EmbeddedWaykView(CGRect frameRect) : base(frameRect) { }

        public bool AutoScale { get; set; }
        public bool IsShowing { get; set; }

        public string Host { get; private set; }
        public double ScalingValue { get; set; }
        public bool ViewOnlyMode => true;

        public override void UpdateTrackingAreas()
        {
            // The old area is removed first so that, after each resize, only one tracking area
            // exists and it matches the new bounds.
            if (area != null) { this.RemoveTrackingArea(this.area); }
            // Bounds are already in the view's own coordinate space; this rect is then
            // used for the tracking area.
            var frame = this.Bounds;
            var rect = new CGRect(frame.X, frame.Y, frame.Width, frame.Height);
            // ActiveAlways sends enter and exit events even while the app is not active, and this
            // view is the owner that receives them.
            this.area = new NSTrackingArea(rect, NSTrackingAreaOptions.MouseEnteredAndExited |
                                                 NSTrackingAreaOptions.ActiveAlways, this, null);
            this.AddTrackingArea(this.area);
        }
    }
}
