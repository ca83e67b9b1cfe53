/*
 * A box registered for Interface Builder that, when created from its native handle, gets a 3-point
 * rounded, 2-point border in the alternate selected control color.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace Client
{
	[Register("SelectionHighlightBox")]
	public class SelectionHighlightBox : NSBox
	{
		public SelectionHighlightBox(IntPtr handle) : base(handle)
		{
			
			CornerRadius = 3;
			BorderWidth = 2;
			BorderColor = NSColor.AlternateSelectedControl;
		}

		public override void DrawRect(CGRect dirtyRect)
		{
			base.DrawRect(dirtyRect);
		}
	}
}
