using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class AdvancedSettingsViewController
	{
		[Outlet]
		Client.WebCustomAutoFillSettingsView customControlsView { get; set; }

		[Outlet]
		Client.HeaderView headerView { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (customControlsView != null)
			{
				customControlsView.Dispose();
				customControlsView = null;
			}

			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}
		}
	}
}
