using CoreGraphics;

namespace AppKit
{
	public static class NSImageTintExtensions
	{
		/// <summary>
		/// A copy of the image in one colour: the colour fills the image's opaque parts, so the shape
		/// stays (as template images are drawn).
		/// </summary>
		public static NSImage Tint(this NSImage image, NSColor color)
		{
			var rect = new CGRect(CGPoint.Empty, image.Size);
			var tinted = new NSImage(image.Size);
			tinted.LockFocus();
			image.Draw(rect);
			color.Set();
			Client.NSGraphics.RectFillUsingOperation(rect, NSCompositingOperation.SourceAtop);
			tinted.UnlockFocus();
			return tinted;
		}
	}
}
