using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace Client.Controls
{
	/// <summary>
	/// Draws a spinning progress indicator into a view while it is animating: twelve spokes around the view's
	/// centre, the leading one opaque and the others fading, advanced by a timer that asks the view to redraw.
	/// </summary>
	public class ProgressIndicatorDrawer : IDisposable
	{
		private const int SpokeCount = 12;
		private const double StepSeconds = 1.0 / SpokeCount;

		private readonly NSView view;
		private NSTimer timer;
		private int step;

		public ProgressIndicatorDrawer(NSView view)
		{
			this.view = view;
		}

		public NSColor Color { get; set; } = NSColor.Black;

		public bool Animating
		{
			get => timer != null;
			set
			{
				if (value == Animating)
					return;

				if (value)
				{
					timer = NSTimer.CreateRepeatingScheduledTimer(StepSeconds, t =>
					{
						step = (step + 1) % SpokeCount;
						view.NeedsDisplay = true;
					});
				}
				else
				{
					timer.Invalidate();
					timer = null;
				}

				view.NeedsDisplay = true;
			}
		}

		/// <summary>Draws the spokes around the view's centre moved by the offsets (the text beside it takes the rest).</summary>
		public void Draw(nfloat offsetX, nfloat offsetY)
		{
			var bounds = view.Bounds;
			var radius = (nfloat)Math.Min(bounds.Width, bounds.Height) / 4;
			var center = new CGPoint(bounds.X + bounds.Width / 2 + offsetX, bounds.Y + bounds.Height / 2 + offsetY);

			for (int i = 0; i < SpokeCount; i++)
			{
				var angle = 2 * Math.PI * i / SpokeCount;
				var cos = (nfloat)Math.Cos(angle);
				var sin = (nfloat)Math.Sin(angle);
				var path = new NSBezierPath { LineWidth = 2 };
				path.MoveTo(new CGPoint(center.X + cos * radius / 2, center.Y + sin * radius / 2));
				path.LineTo(new CGPoint(center.X + cos * radius, center.Y + sin * radius));

				// The spoke the animation has reached is opaque; the ones behind it fade out.
				var age = (step - i + SpokeCount) % SpokeCount;
				Color.ColorWithAlphaComponent((nfloat)(1.0 - (double)age / SpokeCount)).SetStroke();
				path.Stroke();
			}
		}

		public void Dispose()
		{
			Animating = false;
		}
	}
}
