/*
 * Registers PrivateKeyCredentialSettingsView as a BaseView subclass whose instances come from a
 * native handle or from an archived coder.
 */
using System;
using Client;
using Client.Core;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PrivateKeyCredentialSettingsView")]
	public partial class PrivateKeyCredentialSettingsView : BaseView
	{
		public PrivateKeyCredentialSettingsView(IntPtr handle) : base(handle)
		{
		}

		// Called when created from unmanaged code
		[Export("initWithCoder:")]
		public PrivateKeyCredentialSettingsView(NSCoder coder) : base(coder)
		{
		}

		
	}
}
