/*
 * View for the account editor; its constructors only hand the native handle or coder to the base
 * view.
 */
using System;
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PMProAccountEditorView")]
	public class PMProAccountEditorView : BaseView
	{
		public PMProAccountEditorView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PMProAccountEditorView(NSCoder coder) : base(coder)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
