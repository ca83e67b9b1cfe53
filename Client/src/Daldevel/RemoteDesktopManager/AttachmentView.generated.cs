/*
 * Maps the native class AttachmentView onto a Client.BaseView subclass.
 */
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	[Foundation.Register ("AttachmentView")]
	public class AttachmentView : Client.BaseView
	{
		public AttachmentView (System.IntPtr handle) : base (handle) {}

		/// <summary>
		/// Native entry point used when the view is decoded from an archive.
		/// </summary>
		[Foundation.Export ("initWithCoder:")]
   	public AttachmentView (Foundation.NSCoder coder) : base(coder) {}
	}
}
