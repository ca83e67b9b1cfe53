using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("NavigationSELROVIAViewController")]
	partial class NavigationSELROVIAViewController
	{
		[Outlet]
		AppKit.NSArrayController acList { get; set; }

		[Outlet]
		AppKit.NSTableView tvList { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (acList != null) {
				acList.Dispose ();
				acList = null;
			}

			if (tvList != null) {
				tvList.Dispose ();
				tvList = null;
			}
		}
	}
}
