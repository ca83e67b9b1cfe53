using Foundation;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
    partial class FolderView
    {
        [Outlet]
        AppKit.NSTextField labelFolder { get; set; }

        void ReleaseDesignerOutlets ()
		{
            if (labelFolder != null) {
                labelFolder.Dispose ();
                labelFolder = null;
            }
        }
    }
}
