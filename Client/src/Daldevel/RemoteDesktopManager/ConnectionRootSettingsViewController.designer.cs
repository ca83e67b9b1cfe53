namespace Daldevel.RemoteDesktopManager
{
	using Foundation;

	[Register ("ConnectionRootSettingsViewController")]
	partial class ConnectionRootSettingsViewController
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
