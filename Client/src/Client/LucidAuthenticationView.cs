/*
 * Exposes a BaseView subclass to the Objective-C runtime without adding behavior.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace Client
{
	[Register("LucidAuthenticationView")]
    public class LucidAuthenticationView : BaseView
    {
		/// <summary>
		/// Wraps an existing native object given its handle.
		/// </summary>
		public LucidAuthenticationView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public LucidAuthenticationView(NSCoder coder) : base(coder)
		{

		}
    }
}
