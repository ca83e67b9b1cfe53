using System;
using Foundation;
using AppKit;
using System.CodeDom.Compiler;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("TrayiconUserInterfacePreferencesView")]
	public class TrayiconUserInterfacePreferencesView : BaseView
	{
		public TrayiconUserInterfacePreferencesView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public TrayiconUserInterfacePreferencesView (NSCoder coder) : base (coder)
		{
		}
	}
}
