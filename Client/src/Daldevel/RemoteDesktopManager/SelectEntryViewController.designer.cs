namespace Daldevel.RemoteDesktopManager
{
	using Foundation;

	[Register ("SelectEntryViewController")]
	partial class SelectEntryViewController
	{
		[Outlet]
		AppKit.NSOutlineView ovEntries { get; set; }

		[Outlet]
		AppKit.NSSearchField searchField { get; set; }

		[Outlet]
		AppKit.NSTreeController tcEntries { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (searchField != null) {
				searchField.Dispose ();
				searchField = null;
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
