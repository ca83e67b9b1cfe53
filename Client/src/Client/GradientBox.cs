using System;
using Foundation;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;

namespace Client
{
	[Register("GradientBox")]
	public class GradientBox : NSBox
	{
		public GradientBox(IntPtr handle) : base(handle)
		{
		}

		private static NSGradient gradient = new NSGradient(new NSColor[] { NSColor.White, NSColor.FromCalibratedRgba(0.95f, 0.95f, 0.95f, 1.0f) });

		public override void DrawRect(CGRect dirtyRect)
		{
			NSColor.LightGray.SetStroke();
			var path = NSBezierPath.FromRoundedRect(Bounds.InsetRect(2,2), 5, 5);
			path.LineWidth = 2;
			path.Stroke();

			// The fill runs after the stroke, so the gradient covers the inner half of the 2-point
			// border.
			gradient.DrawInBezierPath(path, 90);
		}
	}
}
