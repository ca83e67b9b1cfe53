using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class SpiceworksSelectGroupController
	{
		[Outlet]
		NSArrayController acList { get; set; }

		[Outlet]
		HeaderView hvHeader { get; set; }

		[Outlet]
		NSTableView tvGroups { get; set; }

		[Action ("butRefresh_Click:")]
		partial void butRefresh_Click (NSObject sender);

		void ReleaseDesignerOutlets ()
		{
			if (acList != null) {
				acList.Dispose ();
				acList = null;
			}

			if (hvHeader != null) {
				hvHeader.Dispose ();
				hvHeader = null;
			}

			if (tvGroups != null) {
				tvGroups.Dispose ();
				tvGroups = null;
			}
		}
	}
}
