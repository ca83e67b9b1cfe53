using System.Runtime.InteropServices;
using AppKit;
using CoreGraphics;

namespace Client
{
	internal class NSGraphics
	{
		/// <summary>
		/// Calls the AppKit C function, which fills the rectangle in the current graphics context
		/// using the given compositing operation.
		/// </summary>
		[DllImport ("/System/Library/Frameworks/AppKit.framework/AppKit", EntryPoint = "NSRectFillUsingOperation")]
		public extern static void RectFillUsingOperation (CGRect rect, NSCompositingOperation op);

		/// <summary>
		/// Fills the rectangle with the current colour (NSRectFill).
		/// </summary>
		[DllImport ("/System/Library/Frameworks/AppKit.framework/AppKit", EntryPoint = "NSRectFill")]
		public extern static void RectFill (CGRect rect);

		/// <summary>
		/// Fills the rectangle with the current colour using the given compositing operation (NSRectFillUsingOperation).
		/// </summary>
		[DllImport ("/System/Library/Frameworks/AppKit.framework/AppKit", EntryPoint = "NSRectFillUsingOperation")]
		public extern static void RectFill (CGRect rect, NSCompositingOperation op);

		/// <summary>
		/// Draws the rectangle's frame, width points thick, in the current colour (NSFrameRectWithWidthUsingOperation).
		/// </summary>
		[DllImport ("/System/Library/Frameworks/AppKit.framework/AppKit", EntryPoint = "NSFrameRectWithWidthUsingOperation")]
		public extern static void FrameRect (CGRect rect, nfloat width, NSCompositingOperation op);
	}
}
