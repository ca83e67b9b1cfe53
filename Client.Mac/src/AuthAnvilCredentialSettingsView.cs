/*
 * Registers a native view class so Interface Builder files can create it; both constructors only
 * pass the native handle or coder to BaseView.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("AuthAnvilCredentialSettingsView")]
	public class AuthAnvilCredentialSettingsView : BaseView
	{
		public AuthAnvilCredentialSettingsView (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public AuthAnvilCredentialSettingsView(NSCoder coder) : base(coder)
		{
		}

        void ReleaseDesignerOutlets()
		{
		}
	}
}
