/*
 * Lets only the first split subview collapse and makes only the second resize automatically, so
 * the first keeps its size when the split view is resized.
 */
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	internal class CustomSplitViewDelegate : NSSplitViewDelegate
	{
		[Export("splitView:canCollapseSubview:")]
		public override bool CanCollapse(NSSplitView splitView, NSView subview)
		{
			return splitView.Subviews[0] == subview;
		}

		[Export("splitView:shouldAdjustSizeOfSubview:")]
		public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
		{
			return splitView.Subviews[1] == view;
		}
	}
}
