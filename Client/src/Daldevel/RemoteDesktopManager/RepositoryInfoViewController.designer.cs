using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RepositoryInfoViewController")]
    partial class RepositoryInfoViewController
    {
        [Outlet]
        Client.HeaderView hvHeaderView { get; set; }

        [Outlet]
        RDMImagePicker imagePicker { get; set; }

        [Outlet]
        AppKit.NSLayoutConstraint securityBoxHeight { get; set; }

        [Outlet]
        AppKit.NSBox securityBoxTop { get; set; }

        [Action("ChangeMasterPassword:")]
        partial void ChangeMasterPassword(NSObject sender);

        [Action("ClearMasterPassword:")]
        partial void ClearMasterPassword(NSObject sender);

        void ReleaseDesignerOutlets()
        {
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }

            if (imagePicker != null)
            {
                imagePicker.Dispose();
                imagePicker = null;
            }

            if (securityBoxHeight != null)
            {
                securityBoxHeight.Dispose();
                securityBoxHeight = null;
            }

            if (securityBoxTop != null)
            {
                securityBoxTop.Dispose();
                securityBoxTop = null;
            }
        }
    }
}
