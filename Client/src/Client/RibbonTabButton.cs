/*
 * Draws a ribbon tab as an on/off button. When it is selected, it paints a filled, bordered tab
 * shape with two rounded corners. In both states it draws the title centered in an 18-point band
 * with a 12-point bold font, in a text color that depends on State.
 */
namespace Client
{
	using AppKit;
	using CoreGraphics;
	using Foundation;

	public class RibbonTabButton : NSButton
	{
		private readonly NSFont font;
		private readonly NSMutableParagraphStyle mutableParagraphStyle;

		public RibbonTabButton(string title)
		{
			this.Title = title;
			// OnOff makes each click toggle State, which DrawRect reads to choose the selected
			// look.
			this.SetButtonType(NSButtonType.OnOff);
			this.Font = NSFont.BoldSystemFontOfSize(16);
			
			// The centered paragraph style and the drawing font are built once here and reused on
			// every draw.
			this.mutableParagraphStyle = NSParagraphStyle.Default.MutableCopy() as NSMutableParagraphStyle;
			this.mutableParagraphStyle.Alignment = NSTextAlignment.Center;

			this.font = NSFont.BoldSystemFontOfSize(12);
		}

		public override void DrawRect(CGRect dirtyRect)
		{
			if (this.State == NSCellStateValue.On)
			{
				var bezierPath = new NSBezierPath();
				float curveRadius = 10;
				float lineWidth = 2;

				bezierPath.LineWidth = lineWidth;

				// The path starts at y = Height, runs to y = Y, rounds both corners there with a
				// radius of 10 and returns to y = Height on the right; the stroke leaves the edge
				// between those two Height points undrawn, although the fill closes it.
				bezierPath.MoveTo(new CGPoint(this.Bounds.X, this.Bounds.Height));
				// Left bottom up corner
				var leftTopStartCorner = new CGPoint(this.Bounds.X, this.Bounds.Y);
				bezierPath.LineTo(new CGPoint(leftTopStartCorner.X, leftTopStartCorner.Y + curveRadius));
				// Both control points sit on the corner, so the curve bends into it and ends
				// curveRadius along the next edge.
				bezierPath.CurveTo(new CGPoint(leftTopStartCorner.X + curveRadius, leftTopStartCorner.Y), leftTopStartCorner, leftTopStartCorner);

				// Width is used as the right x coordinate, so the shape matches the button only
				// when the bounds start at x 0.
				var rightTopStartCorner = new CGPoint(this.Bounds.Width, this.Bounds.Y);
				bezierPath.LineTo(new CGPoint(rightTopStartCorner.X - curveRadius, rightTopStartCorner.Y));
				bezierPath.CurveTo(new CGPoint(rightTopStartCorner.X, rightTopStartCorner.Y + curveRadius), rightTopStartCorner, rightTopStartCorner);

				bezierPath.LineTo(new CGPoint(this.Bounds.Width, this.Bounds.Height));

				ColorConstants.RibbonTabBackground.SetFill();
				bezierPath.Fill();

				ColorConstants.RibbonTabBorder.SetStroke();
				bezierPath.Stroke();
			}

			NSColor color = ColorConstants.RibbonTabText;

			if (this.State == NSCellStateValue.On)
			{
				color = ColorConstants.RibbonTabSelectedText;
			}

			// The attributes are rebuilt on every draw because the color depends on State.
			NSDictionary textAttributes = NSDictionary.FromObjectsAndKeys(new NSObject[] { this.mutableParagraphStyle, this.font, color }, new NSString[] { AppkitConstants.NSParagraphStyleAttributeName, AppkitConstants.NSFontAttributeName, AppkitConstants.NSForegroundColorAttributeName });
			// The text box is 18 high and vertically centered; for example, a frame 30 high puts
			// it at y = 6.
			new NSString(this.Title).DrawInRect(new CoreGraphics.CGRect(0, (this.Frame.Height - 18) / 2, this.Frame.Width, 18), textAttributes);
		}
	}
}
