/*
 * Lets AppKit instantiate this BaseView subclass under its registered Objective-C name, adding no
 * behavior of its own.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace Client
{
	[Register("ConnectionSessionRecordingView")]
    public class ConnectionSessionRecordingView : BaseView
    {
		public ConnectionSessionRecordingView(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// Invoked when the view is decoded through an NSCoder.
		/// </summary>
		[Export("initWithCoder:")]
		public ConnectionSessionRecordingView(NSCoder coder) : base(coder)
		{
		}
    }
}
