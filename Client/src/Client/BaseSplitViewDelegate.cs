/*
 * Supplies an AppKit split-view delegate that gives a fixed or pass-through answer to every query.
 * Subviews resize with the split view, dividers stay visible, and hit areas, limits and positions
 * are taken exactly as AppKit proposes. No subview collapses, whether by dragging or by
 * double-clicking.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace Client
{
    public class BaseSplitViewDelegate : NSSplitViewDelegate
    {
        public BaseSplitViewDelegate()
        {
        }

        public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
        {
            return true;
        }

        public override bool ShouldHideDivider(NSSplitView splitView, nint dividerIndex)
        {
            return false;
        }

        public override CGRect GetEffectiveRect(NSSplitView splitView, CGRect proposedEffectiveRect, CGRect drawnRect, nint dividerIndex)
        {
            return proposedEffectiveRect;
        }

        /// <summary>
        /// Returning the proposed values here and in the maximum override leaves each divider's
        /// range to AppKit's own computation.
        /// </summary>
        public override nfloat SetMinCoordinateOfSubview(NSSplitView splitView, nfloat proposedMinimumPosition, nint subviewDividerIndex)
        {
            return proposedMinimumPosition;
        }

        public override nfloat SetMaxCoordinateOfSubview(NSSplitView splitView, nfloat proposedMaximumPosition, nint subviewDividerIndex)
        {
            return proposedMaximumPosition;
        }

        /// <summary>
        /// Because this returns false, dragging past a subview's limit stops the divider there
        /// instead of hiding the pane.
        /// </summary>
        public override bool CanCollapse(NSSplitView splitView, NSView subview)
        {
            return false;
        }

        public override nfloat ConstrainSplitPosition(NSSplitView splitView, nfloat proposedPosition, nint subviewDividerIndex)
        {
            return proposedPosition;
        }

        public override bool ShouldCollapseForDoubleClick(NSSplitView splitView, NSView subview, nint doubleClickAtDividerIndex)
        {
            return false;
        }
    }
}
