/*
 * Draws a half-transparent green frame, 3 points wide, along the view's bounds and leaves the
 * interior see-through.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("HighlightView")]
	public class HighlightView : NSView
	{
		public HighlightView()
		{
		}

		public HighlightView(IntPtr handle) : base(handle)
		{
		}
		
		[Export ("initWithCoder:")]
        public HighlightView (NSCoder coder) : base(coder)
        {

        }

		public override bool IsOpaque
		{
			get
			{
				// Returning false makes AppKit draw the views behind this one first, so only the
				// frame covers them.
				return false;
			}
		}

		public override void DrawRect(CGRect dirtyRect)
		{
			CGRect rect = this.Bounds;
			NSColor.Green.ColorWithAlphaComponent(0.5f).Set();
			NSGraphics.FrameRect(rect, 3, NSCompositingOperation.SourceOver);
		}

	}
}
