using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    partial class SelectFoldersViewController
    {
        [Outlet]
        Client.HeaderView hvHeader { get; set; }

        [Outlet]
        AppKit.NSOutlineView ovFolders { get; set; }

        [Outlet]
        AppKit.NSTreeController tcFolders { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }

            if (tcFolders != null)
            {
                tcFolders.Dispose();
                tcFolders = null;
            }

            if (ovFolders != null)
            {
                ovFolders.Dispose();
                ovFolders = null;
            }
        }
    }
}
