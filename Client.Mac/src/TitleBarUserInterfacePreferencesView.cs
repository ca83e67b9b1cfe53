/*
 * Native view for the title bar preferences page; it supplies only the handle and unarchiving
 * constructors the runtime needs.
 */
using Foundation;
using System;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("TitleBarUserInterfacePreferencesView")]
	public class TitleBarUserInterfacePreferencesView : Client.BaseView
	{
		public TitleBarUserInterfacePreferencesView (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public TitleBarUserInterfacePreferencesView(NSCoder coder) : base (coder)
		{
		}
	}
}
