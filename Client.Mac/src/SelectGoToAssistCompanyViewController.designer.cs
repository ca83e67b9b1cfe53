using AppKit;
using Client;
using Client.Controls;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class SelectGoToAssistCompanyViewController
	{
		[Outlet]
		ActionBar abActions { get; set; }

		[Outlet]
		NSArrayController acList { get; set; }

		[Outlet]
		HeaderView hvHeader { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (acList != null) {
				acList.Dispose ();
				acList = null;
			}

			if (abActions != null) {
				abActions.Dispose ();
				abActions = null;
			}

			if (hvHeader != null) {
				hvHeader.Dispose ();
				hvHeader = null;
			}
		}
	}
}
