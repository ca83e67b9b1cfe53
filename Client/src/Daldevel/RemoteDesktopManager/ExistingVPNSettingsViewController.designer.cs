namespace Daldevel.RemoteDesktopManager
{
	[global::Foundation.Register ("ExistingVPNSettingsViewController")]
	partial class ExistingVPNSettingsViewController
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
