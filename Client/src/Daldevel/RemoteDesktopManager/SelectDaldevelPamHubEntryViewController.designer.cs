using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    partial class SelectDaldevelPamHubEntryViewController
    {
        [Outlet]
        Client.HeaderView hvHeader { get; set; }

        [Outlet]
        AppKit.NSOutlineView ovHubCredentials { get; set; }

        [Outlet]
        AppKit.NSTreeController tcHubCredentials { get; set; }

        [Action("butRefresh_Click:")]
        partial void butRefresh_Click(NSObject sender);

        void ReleaseDesignerOutlets()
        {
            if (tcHubCredentials != null)
            {
                tcHubCredentials.Dispose();
                tcHubCredentials = null;
            }

            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }

            if (ovHubCredentials != null)
            {
                ovHubCredentials.Dispose();
                ovHubCredentials = null;
            }
        }
    }
}
