/*
 * A footer view whose Initialize adds a custom BorderView one point high along the edge at y =
 * Height - 1, sized from the frame at the time of the call.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace Client
{
	public class WindowFooter : NSView
	{
		public WindowFooter(CGRect frameRect)
			: base(frameRect)
		{
		}

		public WindowFooter()
		{
		}

		public WindowFooter(NSCoder coder)
			: base(coder)
		{
		}

		public WindowFooter(NSObjectFlag t)
			: base(t)
		{
		}

		public WindowFooter(IntPtr handle)
			: base(handle)
		{
		}


		/// <summary>
		/// Call this after the frame has its final size, because the border's position and width
		/// are taken from it once; after that the autoresizing mask stretches the border with the
		/// footer's width.
		/// </summary>
		public void Initialize()
		{
			var border = new BorderView(new CGRect(0, this.Frame.Height - 1, this.Frame.Width, 1)) { AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxXMargin | NSViewResizingMask.MaxYMargin, BoxType = NSBoxType.NSBoxCustom };
			AddSubview(border);
		}
	}
}
