/*
 * A toolbar that lives inside RDMSplitView's container and is positioned against its top or bottom
 * edge. Setting AnchorEdge sets the resize behaviour and which border is drawn. A notification
 * observer, registered in Initialize, receives the enclosing split view when that view posts its
 * inject-reference notification.
 */
using System;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using AppKit;
using Foundation;
using ObjCRuntime;

namespace Client.Controls
{
    public class RDMSplitViewToolbar : RDMToolbar
    {
        private RDMSplitViewToolbarEdge anchorEdge;
        private RDMSplitView splitView;

        public RDMSplitViewToolbar(IntPtr handle) : base(handle)
        {
        }

        public RDMSplitViewToolbar()
        {
            Initialize();
        }

        public RDMSplitViewToolbarEdge AnchorEdge
        {
            get
            {
                return anchorEdge;
            }
            set
            {
                bool wasTop = anchorEdge == RDMSplitViewToolbarEdge.Top;
                anchorEdge = value;
                // The margin opposite the anchored edge is flexible, so when the container resizes
                // the toolbar keeps to its edge and stretches across the width.
                AutoresizingMask = NSViewResizingMask.WidthSizable | (anchorEdge == RDMSplitViewToolbarEdge.Bottom ? NSViewResizingMask.MaxYMargin : NSViewResizingMask.MinYMargin);
                // Nudges every item up one point. This runs only when the edge changes to Top, so
                // repeated assignments of Top leave the items in place.
                if (anchorEdge == RDMSplitViewToolbarEdge.Top && !wasTop)
                {
                    foreach (NSView view in Subviews)
                    {
                        CGPoint point = view.Frame.Location;
                        point.Y++;
                        view.SetFrameOrigin(point);
                    }
                }
            }
        }

        /// <summary>
        /// The border is drawn on the side that faces the body view, and side borders are never
        /// drawn.
        /// </summary>
        public override bool DrawBottomBorder { get { return AnchorEdge == RDMSplitViewToolbarEdge.Top; } }
        
        public override bool DrawSideBorder { get { return false; } }
        
        public override bool DrawTopBorder { get { return AnchorEdge == RDMSplitViewToolbarEdge.Bottom; } }

        protected override void Dispose(bool disposing)
        {
            // Removes the observer that Initialize added, so the notification center no longer
            // refers to this instance.
            NSNotificationCenter.DefaultCenter.RemoveObserver(this, RDMSplitView.RDMSplitViewInjectReferenceNotification, null);
            base.Dispose(disposing);
        }

        private void Initialize()
        {
            // Sets the backing field directly so that the property assignment below starts from a
            // known non-Top state.
            anchorEdge = RDMSplitViewToolbarEdge.Undefined;
            AnchorEdge = RDMSplitViewToolbarEdge.Bottom;
            // The selector string matches the Export on SplitViewInjectReference, and the null
            // object means posts from every sender are received.
            NSNotificationCenter.DefaultCenter.AddObserver(this, new Selector("injectEnclosingSplitView:"), new NSString(RDMSplitView.RDMSplitViewInjectReferenceNotification), null);
        }

        [Export("draggingHandleEnableDisable:")]
        private void DraggingHandleEnableDisable(NSNotification notification)
        {
        }

        [Export("injectEnclosingSplitView:")]
        private void SplitViewInjectReference(NSNotification notification)
        {
            // Only the first split view that posts is kept, so later attaches by other split views
            // do not change the reference.
            if (splitView == null)
            {
                splitView = (RDMSplitView)notification.Object;
            }
        }
    }
}
