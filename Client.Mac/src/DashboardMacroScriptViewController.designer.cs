// WARNING
//
// This file has been generated automatically by Visual Studio for Mac.
// It will be regenerated with the compiler requirements of the selected platform.

#pragma warning disable 169
#pragma warning disable 108

namespace Daldevel.RemoteDesktopManager
{
	[global::Foundation.Register ("DashboardMacroScriptViewController")]
	public partial class DashboardMacroScriptViewController
	{
		[global::Foundation.Outlet]
		AppKit.NSBox boxActions { get; set; }

		[global::Foundation.Outlet]
		AppKit.NSView cvActionPanelContainer { get; set; }

		[global::Foundation.Outlet]
		AppKit.NSBox rightBox { get; set; }

		[global::Foundation.Outlet]
		AppKit.NSSplitView splitview { get; set; }

		[global::Foundation.Outlet]
		AppKit.NSView svActionsPane { get; set; }

		[global::Foundation.Outlet]
		Client.DashboardTabView tabView { get; set; }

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
