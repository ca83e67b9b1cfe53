/*
 * Registers an AppKit view with the Objective-C runtime and adds only the two native constructors
 * to Client.BaseView.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SshTerminalConnectionSettingsView")]
    public class SshTerminalConnectionSettingsView : Client.BaseView
    {
		public SshTerminalConnectionSettingsView (nint handle) : base (handle)
		{
		}
	
		/// <summary>
		/// Runs when the view is unarchived from an interface file such as a nib or storyboard.
		/// </summary>
		[Export("initWithCoder:")]
		public SshTerminalConnectionSettingsView (NSCoder coder) : base (coder)
		{
		}
    }
}
