using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SecurityManagementGroupsTabViewController")]
    partial class SecurityManagementGroupsTabViewController
    {
        [Outlet]
        Client.Controls.ActionBar abActions { get; set; }

        [Outlet]
        AppKit.NSArrayController acList { get; set; }

        [Outlet]
        AppKit.NSTableView tvList { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (acList != null)
            {
                acList.Dispose();
                acList = null;
            }

            if (tvList != null)
            {
                tvList.Dispose();
                tvList = null;
            }

            if (abActions != null)
            {
                abActions.Dispose();
                abActions = null;
            }
        }
    }
}
