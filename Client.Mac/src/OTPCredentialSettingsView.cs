using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	public partial class OTPCredentialSettingsView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public OTPCredentialSettingsView(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public OTPCredentialSettingsView(NSCoder coder) : base(coder)
		{
		}

		#endregion
	}
}
