using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class PassPortalCredentialSettingsViewController
	{
		[Outlet]
		Client.Controls.RDMPasswordView pvOrganizationPassphrase { get; set; }

		[Outlet]
		Client.Controls.RDMPasswordView pvPassword { get; set; }

		[Action ("butBrowseClick:")]
		partial void butBrowseClick (NSObject sender);

		void ReleaseDesignerOutlets ()
		{
			if (pvPassword != null) {
				pvPassword.Dispose ();
				pvPassword = null;
			}

			if (pvOrganizationPassphrase != null) {
				pvOrganizationPassphrase.Dispose ();
				pvOrganizationPassphrase = null;
			}
		}
	}
}
