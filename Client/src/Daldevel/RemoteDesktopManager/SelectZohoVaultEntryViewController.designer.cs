using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SelectZohoVaultEntryViewController")]
	partial class SelectZohoVaultEntryViewController
	{
		[Outlet]
		Client.HeaderView hvHeader { get; set; }

		[Outlet]
		NSOutlineView ovEntries { get; set; }

		[Outlet]
		NSTreeController tcEntries { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (hvHeader != null) {
				hvHeader.Dispose ();
				hvHeader = null;
			}

			if (ovEntries != null) {
				ovEntries.Dispose ();
				ovEntries = null;
			}

			if (tcEntries != null) {
				tcEntries.Dispose ();
				tcEntries = null;
			}
		}
	}
}
