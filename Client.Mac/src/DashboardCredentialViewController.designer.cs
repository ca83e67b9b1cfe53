using Foundation;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("DashboardCredentialViewController")]
	partial class DashboardCredentialViewController
	{
		[Outlet]
		AppKit.NSBox boxActions { get; set; }

		[Outlet]
		AppKit.NSView cvActionPanelContainer { get; set; }

		[Outlet]
		AppKit.NSBox rightBox { get; set; }

		[Outlet]
		AppKit.NSSplitView splitview { get; set; }

		[Outlet]
		AppKit.NSView svActionsPane { get; set; }

		[Outlet]
		global::Client.DashboardTabView tabView { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
			if (boxActions != null) {
				boxActions.Dispose ();
				boxActions = null;
			}

			if (cvActionPanelContainer != null) {
				cvActionPanelContainer.Dispose ();
				cvActionPanelContainer = null;
			}

			if (rightBox != null) {
				rightBox.Dispose ();
				rightBox = null;
			}

			if (splitview != null) {
				splitview.Dispose ();
				splitview = null;
			}

			if (svActionsPane != null) {
				svActionsPane.Dispose ();
				svActionsPane = null;
			}

			if (tabView != null) {
				tabView.Dispose ();
				tabView = null;
			}
		}
	}
}
