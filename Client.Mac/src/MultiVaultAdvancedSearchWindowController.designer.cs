using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class MultiVaultAdvancedSearchWindowController
	{
		[Outlet]
		AppKit.NSView vwContent { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (vwContent != null) {
				vwContent.Dispose ();
				vwContent = null;
			}
		}
	}
}
