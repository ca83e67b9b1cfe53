/*
 * Registers the OneDrive login view with the Objective-C runtime, providing only the handle and
 * coder constructors.
 */
using System;
using Foundation;
using System.CodeDom.Compiler;
using AppKit;
using Client;


namespace Daldevel.RemoteDesktopManager
{
	[Register ("OneDriveLoginView")]
	public class OneDriveLoginView : BaseView
	{
		public OneDriveLoginView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public OneDriveLoginView (NSCoder coder) : base (coder)
		{
		}
	}
}
