/*
 * Registered view class for the Jump Desktop connection settings; its constructors only pass a
 * native handle or a coder to the base.
 */
using System;
using AppKit;
using Client;
using Client.Controls;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register("JumpDesktopConnectionSettingsView")]
	public class JumpDesktopConnectionSettingsView : BaseView
	{
		public JumpDesktopConnectionSettingsView(IntPtr handle) : base(handle)
		{
			
		}

		[Export("initWithCoder:")]
		public JumpDesktopConnectionSettingsView(NSCoder coder) : base(coder)
		{
		}
	}
}
