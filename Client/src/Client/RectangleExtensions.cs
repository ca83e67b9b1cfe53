using CoreGraphics;

namespace Client
{
	public static class RectangleExtensions
	{
		/// <summary>
		/// The rectangle as the CGRect AppKit takes.
		/// </summary>
		public static CGRect GetSource(this Core.IRectangle rectangle)
		{
			return new CGRect(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
		}
	}
}
