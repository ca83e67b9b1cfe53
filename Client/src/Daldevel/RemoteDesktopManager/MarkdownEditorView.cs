/*
 * Registers a BaseView subclass under the native name MarkdownEditorView; it adds no behaviour and
 * has no outlets to release.
 */
using System;
using AppKit;
using CoreData;
using Foundation;
using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
	[Register("MarkdownEditorView")]
	public class MarkdownEditorView : BaseView
	{
		public MarkdownEditorView(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public MarkdownEditorView(NSCoder coder) : base(coder) { }

		void ReleaseDesignerOutlets()
		{
		}
	}
}
