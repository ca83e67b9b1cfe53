/*
 * Gives a view an optional solid background: when BackgroundColor is set, DrawRect fills the dirty
 * rectangle with it, and when it is null drawing is left to BaseView.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace Client
{
	public class BaseColoredView : BaseView
	{
		public BaseColoredView(CGRect frameRect)
			: base(frameRect)
		{
		}

		public BaseColoredView()
		{
		}

		public BaseColoredView(NSCoder coder)
			: base(coder)
		{
		}

		public BaseColoredView(IntPtr handle)
			: base(handle)
		{
		}

		private NSColor backgroundColor;
		public NSColor BackgroundColor
		{
			get
			{
				return this.backgroundColor;
			}
			// The setter only stores the color and does not request a redraw, so a new color shows
			// on the next draw.
			set
			{
				this.backgroundColor = value;
			}
		}

		public override void DrawRect(CGRect dirtyRect)
		{
			if (this.BackgroundColor == null)
			{
				base.DrawRect(dirtyRect);
				return;
			}
			this.BackgroundColor.SetFill();
			NSBezierPath path = NSBezierPath.FromRect(dirtyRect);
			path.LineWidth = 0;
			path.Fill();
		}
	}
}
