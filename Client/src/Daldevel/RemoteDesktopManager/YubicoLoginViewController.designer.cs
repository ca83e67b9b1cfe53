using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    partial class YubicoLoginViewController
    {
        [Outlet]
        HeaderView headerView { get; set; }

        void ReleaseDesignerOutlets ()
        {
            if (headerView != null) {
                headerView.Dispose ();
                headerView = null;
            }
        }
    }
}
