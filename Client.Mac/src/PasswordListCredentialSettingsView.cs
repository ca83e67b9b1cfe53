/*
 * Native-backed view for the password list credential settings; both constructors only forward to
 * BaseView and add nothing else.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	public partial class PasswordListCredentialSettingsView : BaseView
	{
		#region Constructor

		public PasswordListCredentialSettingsView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PasswordListCredentialSettingsView(NSCoder coder) : base(coder)
		{
		}

		#endregion
	}
}
