using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionHandbookImagesViewController")]
    partial class ConnectionHandbookImagesViewController
    {
        [Outlet]
        AppKit.NSArrayController acImages { get; set; }

        [Outlet]
        Client.HeaderView headerView { get; set; }

        [Action("butAddClick:")]
        partial void butAddClick(Foundation.NSObject sender);

        [Action("butDeleteClick:")]
        partial void butDeleteClick(Foundation.NSObject sender);

        [Action("butDownloadClick:")]
        partial void butDownloadClick(Foundation.NSObject sender);

        [Action("butRefreshClick:")]
        partial void butRefreshClick(Foundation.NSObject sender);

        void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (acImages != null)
            {
                acImages.Dispose();
                acImages = null;
            }
        }
    }
}
