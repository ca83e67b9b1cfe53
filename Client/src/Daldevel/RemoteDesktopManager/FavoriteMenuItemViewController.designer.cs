using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class FavoriteMenuItemViewController
	{
		[Outlet]
		AppKit.NSButton buttonFavorite { get; set; }

		[Outlet]
		AppKit.NSImageView imageVault { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (buttonFavorite != null)
			{
				buttonFavorite.Dispose();
				buttonFavorite = null;
			}

			if (imageVault != null)
			{
				imageVault.Dispose();
				imageVault = null;
			}
		}
	}
}
