using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("TrueKeyUIViewController")]
    partial class TrueKeyUIViewController
    {
        [Outlet]
        Client.HeaderView headerView { get; set; }

        [Action("butEmailClick:")]
        partial void butEmailClick(Foundation.NSObject sender);

        [Action("butPushToDevice:")]
        partial void butPushToDevice(Foundation.NSObject sender);

        [Action("butResendClick:")]
        partial void butResendClick(Foundation.NSObject sender);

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
