namespace Daldevel.RemoteDesktopManager
{
	using AppKit;
	using Foundation;

	partial class MultiVaultAdvancedSearchWindowController
	{
		[Outlet]
		NSView vwContent { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (vwContent != null)
			{
				vwContent.Dispose();
				vwContent = null;
			}
		}
	}
}
