namespace Daldevel.RemoteDesktopManager
{
	[global::Foundation.Register ("AdvancedVPNSettingsViewController")]
	partial class AdvancedVPNSettingsViewController
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
