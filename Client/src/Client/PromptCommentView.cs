/*
 * Registers this BaseView subclass so archived interfaces can refer to it by name.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace Client
{
	[Register("PromptCommentView")]
    public class PromptCommentView : BaseView
    {
		/// <summary>
		/// Wraps an already existing native instance.
		/// </summary>
		public PromptCommentView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PromptCommentView(NSCoder coder) : base(coder)
		{
		}
    }
}
