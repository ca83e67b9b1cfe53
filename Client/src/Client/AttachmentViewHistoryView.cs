/*
 * Registers a view type with the Objective-C runtime, adding only constructors that forward to
 * BaseView.
 */
using System;
using Foundation;

namespace Client
{
	[Register("AttachmentViewHistoryView")]
	public class AttachmentViewHistoryView : BaseView
	{
		/// <summary>
		/// Runtime uses this when wrapping an existing native instance.
		/// </summary>
		public AttachmentViewHistoryView(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// Called when the view is decoded from an archive.
		/// </summary>
		[Export("initWithCoder:")]
		public AttachmentViewHistoryView(NSCoder coder) : base(coder)
		{
		}
	}
}
