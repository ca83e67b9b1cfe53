namespace Daldevel.RemoteDesktopManager
{
	using Foundation;
	using System.CodeDom.Compiler;

	[Register ("OTPCredentialSettingsViewController")]
	partial class OTPCredentialSettingsViewController
	{
		[Outlet]
		Client.Controls.RDMPasswordView pvKey { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (pvKey != null) {
				pvKey.Dispose ();
				pvKey = null;
			}
		}
	}
}
