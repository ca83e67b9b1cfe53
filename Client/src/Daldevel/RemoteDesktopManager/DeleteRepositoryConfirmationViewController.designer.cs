using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DeleteRepositoryConfirmationViewController")]
    partial class DeleteRepositoryConfirmationViewController
    {
        [Outlet]
        Client.HeaderView headerView { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }
        }
    }
}
