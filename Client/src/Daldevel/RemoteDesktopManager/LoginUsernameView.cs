/*
 * Nib-backed view for the username prompt dialog; it adds no behaviour beyond the constructors
 * AppKit uses to create and decode it.
 */
using AppKit;
using Foundation;
using System;
using CoreGraphics;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager
{
	public partial class LoginUsernameView : Client.BaseView
	{
		public LoginUsernameView (IntPtr handle) : base (handle)
		{
			
		}

		[Export ("initWithCoder:")]
		public LoginUsernameView (NSCoder coder) : base (coder)
		{
			
		}
	}
}
