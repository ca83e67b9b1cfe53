/*
 * Registers a native view type for the terminal syntax-highlighting preferences page and passes
 * both handle and archive construction straight to the base view.
 */
using System;
using AppKit;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SyntaxHighLightingTerminalTypePreferenceView")]
	public class SyntaxHighLightingTerminalTypePreferenceView : Client.BaseView
	{
		public SyntaxHighLightingTerminalTypePreferenceView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SyntaxHighLightingTerminalTypePreferenceView (NSCoder coder) : base (coder)
		{
		}
	}
}
