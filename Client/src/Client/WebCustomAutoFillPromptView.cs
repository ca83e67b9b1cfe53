/*
 * Registers a prompt view with the Objective-C runtime so it can be built from a native handle or
 * a nib; it adds no behaviour of its own.
 */
using System;
using AppKit;
using Foundation;
using ObjCRuntime;

namespace Client
{
	[Register("WebCustomAutoFillPromptView")]
	public class WebCustomAutoFillPromptView : BaseView
	{
		#region Constructors

		public WebCustomAutoFillPromptView(nint handle)
			: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public WebCustomAutoFillPromptView(NSCoder coder)
			: base(coder)
		{
		}

		#endregion

		void ReleaseDesignerOutlets()
		{
		}
	}
}
