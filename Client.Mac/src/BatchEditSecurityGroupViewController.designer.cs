using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BatchEditSecurityGroupViewController")]
    partial class BatchEditSecurityGroupViewController
    {
        [Outlet]
        AppKit.NSArrayController acSecurityGroups { get; set; }

        [Outlet]
        Client.HeaderView headerView { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (acSecurityGroups != null)
            {
                acSecurityGroups.Dispose();
                acSecurityGroups = null;
            }
        }
    }
}
