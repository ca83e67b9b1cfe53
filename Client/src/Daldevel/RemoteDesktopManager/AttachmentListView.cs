/*
 * Registers an AppKit view for the attachment list with the Objective-C runtime, with only the
 * native-handle and archive constructors and no outlets.
 */
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Foundation.RegisterAttribute("AttachmentListView")]
	public class AttachmentListView : Client.BaseView
	{
		public AttachmentListView (System.IntPtr handle) : base (handle)
		{
		}
		
		[Foundation.ExportAttribute("initWithCoder:")]
		public AttachmentListView (Foundation.NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
