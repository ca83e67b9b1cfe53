using Foundation;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
    partial class FolderViewController
    {
        [Outlet]
        Client.SelectionHighlightBox highBox { get; set; }

        [Outlet]
        AppKit.NSImageView imageFolder { get; set; }

        [Outlet]
        AppKit.NSTextField labelFolder { get; set; }

        void ReleaseDesignerOutlets ()
		{
            if (imageFolder != null) {
                imageFolder.Dispose ();
                imageFolder = null;
            }

            if (labelFolder != null) {
                labelFolder.Dispose ();
                labelFolder = null;
            }

            if (highBox != null) {
                highBox.Dispose ();
                highBox = null;
            }
        }
    }
}
