/*
 * A Cocoa view registered under its class name, so nib files can create it through either native
 * constructor.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("AdvancedSearchEditorView")]
	public class AdvancedSearchEditorView : BaseView
	{
		public AdvancedSearchEditorView (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public AdvancedSearchEditorView (NSCoder coder) : base (coder)
		{
		}

		void IssueForUIAutomation()
		{
		}
	}
}
