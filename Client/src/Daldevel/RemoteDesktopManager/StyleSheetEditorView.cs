/*
 * A Cocoa-registered view class with the native constructors, the root view of the style sheet
 * editor.
 */
using System;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("StyleSheetEditorView")]
	public class StyleSheetEditorView : Client.BaseView
	{
		public StyleSheetEditorView (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public StyleSheetEditorView (NSCoder coder) : base(coder)
		{
		}
	}
}
