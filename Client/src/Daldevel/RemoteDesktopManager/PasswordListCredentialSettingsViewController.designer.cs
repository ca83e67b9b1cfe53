using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class PasswordListCredentialSettingsViewController
	{
		[Outlet]
		Client.Controls.ActionBar abActions { get; set; }

		[Outlet]
		AppKit.NSTableView tvPasswordList { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (tvPasswordList != null)
			{
				tvPasswordList.Dispose();
				tvPasswordList = null;
			}

			if (abActions != null)
			{
				abActions.Dispose();
				abActions = null;
			}
		}
	}
}
