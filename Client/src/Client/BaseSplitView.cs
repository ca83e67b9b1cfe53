/*
 * Draws split view dividers as filled rectangles, one color while the window is key and another
 * otherwise, with both colors starting from the ColorConstants border values.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace Client
{
	public class BaseSplitView : NSSplitView
	{
		public BaseSplitView()
		{
		}

		public BaseSplitView(IntPtr handle) : base(handle)
		{
		}

		public BaseSplitView(NSCoder coder) : base(coder)
		{
		}

		private NSColor dividerColor = ColorConstants.Border;
		private nfloat dividerThickness = 1;
		private NSColor unfocusedDividerColor = ColorConstants.BorderUnfocused;

		public NSColor DividerColor
		{
			get
			{
				return this.dividerColor;
			}
			set
			{
				this.dividerColor = value;
			}
		}
		public nfloat DividerThickness
		{
			get
			{
				return this.dividerThickness;
			}
			set
			{
				this.dividerThickness = value;
			}
		}
		public NSColor UnfocusedDividerColor
		{
			get
			{
				return this.unfocusedDividerColor;
			}
			set
			{
				this.unfocusedDividerColor = value;
			}
		}

		/// <summary>
		/// The color is picked on every draw from Window.IsKeyWindow, so a change in key status
		/// shows only once the divider is redrawn.
		/// </summary>
		public override void DrawDivider(CGRect rect)
		{
			(this.Window.IsKeyWindow ? this.DividerColor : this.UnfocusedDividerColor).SetFill();
			NSBezierPath path = NSBezierPath.FromRect(rect);
			path.LineWidth = this.DividerThickness;
			path.Fill();
		}
	}
}
