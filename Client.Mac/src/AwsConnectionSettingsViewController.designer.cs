namespace Daldevel.RemoteDesktopManager
{
	partial class AwsConnectionSettingsViewController
	{
		[Foundation.Outlet]
		Client.Controls.RDMPasswordView pvSecretAccessKeyId { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (pvSecretAccessKeyId != null)
			{
				pvSecretAccessKeyId.Dispose ();
				pvSecretAccessKeyId = null;
			}
		}
	}
}
