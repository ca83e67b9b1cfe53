using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EditDataSourceVariableViewController")]
    partial class EditDataSourceVariableViewController
    {
        [Outlet]
        Client.HeaderView headerView { get; set; }

        [Outlet]
        AppKit.NSTextField txtName { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (txtName != null)
            {
                txtName.Dispose();
                txtName = null;
            }
        }
    }
}
