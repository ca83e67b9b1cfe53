/*
 * Registers an AppKit view for attachment details with the Objective-C runtime, providing only the
 * native-handle and archive constructors.
 */
using System;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("AttachmentDetailsView")]
	public class AttachmentDetailsView : Client.BaseView
	{
		public AttachmentDetailsView (IntPtr handle) : base (handle)
		{
		}
		
		[Export("initWithCoder:")]
		public AttachmentDetailsView (Foundation.NSCoder coder) : base (coder)
		{
		}
		
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
