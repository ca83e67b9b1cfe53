/*
 * Registers a view under the Objective-C name KeePassCredentialsSettingsView so the native side
 * can create it. It adds nothing to BaseView beyond the two native constructors.
 */
using System;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Properties;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("KeePassCredentialsSettingsView")]
	public class KeePassCredentialsSettingsView : BaseView
	{
		public KeePassCredentialsSettingsView(nint handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public KeePassCredentialsSettingsView(NSCoder coder) : base(coder)
		{
		}
	}
}
