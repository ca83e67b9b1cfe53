using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DashboardConnectionViewController")]
    partial class DashboardConnectionViewController
    {
        [Outlet]
        AppKit.NSBox boxActions { get; set; }

        [Outlet]
        AppKit.NSView cvActionPanelContainer { get; set; }

        [Outlet]
        AppKit.NSBox rightBox { get; set; }

        [Outlet]
        AppKit.NSView svActionsPane { get; set; }

        [Outlet]
        AppKit.NSSplitView svDashboardConnection { get; set; }

        [Outlet]
        Client.DashboardTabView tabView { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (boxActions != null)
            {
                boxActions.Dispose();
                boxActions = null;
            }

            if (cvActionPanelContainer != null)
            {
                cvActionPanelContainer.Dispose();
                cvActionPanelContainer = null;
            }

            if (rightBox != null)
            {
                rightBox.Dispose();
                rightBox = null;
            }

            if (svActionsPane != null)
            {
                svActionsPane.Dispose();
                svActionsPane = null;
            }

            if (svDashboardConnection != null)
            {
                svDashboardConnection.Dispose();
                svDashboardConnection = null;
            }

            if (tabView != null)
            {
                tabView.Dispose();
                tabView = null;
            }
        }
    }
}
