using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    partial class SelectBitWardenEntryViewController
    {
        [Outlet]
        Client.HeaderView headerView { get; set; }

        [Outlet]
        AppKit.NSOutlineView ovEntryList { get; set; }

        [Outlet]
        AppKit.NSTreeController treeController { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (ovEntryList != null)
            {
                ovEntryList.Dispose();
                ovEntryList = null;
            }

            if (treeController != null)
            {
                treeController.Dispose();
                treeController = null;
            }
        }
    }
}
