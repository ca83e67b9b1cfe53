/*
 * Registers a native view type for the single-rule editing sheet and passes both handle and
 * archive construction to the base view.
 */
using System;
using AppKit;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SyntaxHighlightingView")]
	public class SyntaxHighlightingView : Client.BaseView
	{
		public SyntaxHighlightingView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SyntaxHighlightingView (NSCoder coder) : base (coder)
		{
		}
	}
}
