/*
 * Builds an NSBezierPath outlining a rectangle whose four corners each take their own radius,
 * where a radius of zero leaves a square corner. The outline starts on the left edge below the
 * top-left corner, runs clockwise through top-left, top-right, bottom-right and bottom-left, and
 * ends back at its start. Y grows from the top edge (rect.Y) to the bottom edge (rect.Y + Height),
 * so the result matches a flipped view. Each rounded corner is a cubic curve whose two control
 * points sit halfway along the radius on the incoming and outgoing edges; for rect (0,0) with
 * top-left radius 4 the path moves to (0,4) and curves to (4,0) through (0,2) and (2,0).
 */
using System.Linq.Expressions;
using CoreGraphics;
using Foundation;
using AppKit;

namespace Client
{
	public static class BezierPathHelper
	{
		public static NSBezierPath CreateFromRoundedRect(CGRect rect, float topLeftRadius = 0.0f, float topRightRadius = 0.0f, float bottomRightRadius = 0.0f, float bottomLeftRadius = 0.0f)
		{
			var bezier = new NSBezierPath();

			//Initial position, top, left
			CGPoint topLeft = new CGPoint(rect.X, rect.Y);
			bezier.MoveTo(new CGPoint(topLeft.X, topLeft.Y + topLeftRadius));
			if (topLeftRadius > 0.0)
			{
				bezier.CurveTo(new CGPoint(topLeft.X + topLeftRadius, topLeft.Y), new CGPoint(topLeft.X, topLeft.Y + (topLeftRadius / 2)),  new CGPoint(topLeft.X + (topLeftRadius / 2), topLeft.Y));
			}

			// top right corner
			CGPoint topRight = new CGPoint(rect.X + rect.Width, rect.Y);
			// Each edge stops a radius short of the next corner so the curve can take over; with
			// radius 0 the line reaches the corner itself.
			bezier.LineTo(new CGPoint(topRight.X - topRightRadius, topRight.Y));
			if (topRightRadius > 0.0)
			{
				bezier.CurveTo(new CGPoint(topRight.X, topRight.Y+ topRightRadius), new CGPoint(topRight.X - (topRightRadius / 2), topRight.Y),  new CGPoint(topRight.X, topRight.Y + (topRightRadius / 2)));
			}

			//bottom right corner
			CGPoint bottomRight = new CGPoint(rect.X + rect.Width, rect.Y + rect.Height);
			bezier.LineTo(new CGPoint(bottomRight.X, bottomRight.Y - bottomRightRadius));
			if (bottomRightRadius > 0.0)
			{
				// CurveTo takes the end point first, then the control point on the incoming edge,
				// then the one on the outgoing edge, the same order as the other corners.
				bezier.CurveTo(new CGPoint(bottomRight.X- bottomRightRadius, bottomRight.Y), new CGPoint(bottomRight.X, bottomRight.Y - (bottomRightRadius / 2)),  new CGPoint(bottomRight.X - (bottomRightRadius / 2), bottomRight.Y));
			}

			//bottom left corner
			CGPoint bottomLeft = new CGPoint(rect.X, rect.Y + rect.Height);
			bezier.LineTo(new CGPoint(bottomLeft.X + bottomLeftRadius, bottomLeft.Y));
			if (bottomLeftRadius > 0.0)
			{
				bezier.CurveTo(new CGPoint(bottomLeft.X, bottomLeft.Y-bottomLeftRadius), new CGPoint(bottomLeft.X + (bottomLeftRadius / 2), bottomLeft.Y),  new CGPoint(bottomLeft.X, bottomLeft.Y - (bottomLeftRadius / 2)));
			}

			bezier.LineTo(new CGPoint(topLeft.X, topLeft.Y + topLeftRadius)); // creates the left margin of the view

			return bezier;
		}
	}
}
