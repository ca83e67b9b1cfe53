using Foundation;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("AttachmentViewController")]
    partial class AttachmentViewController
    {
        [Outlet]
        AppKit.NSOutlineView ovDocumentTypes { get; set; }

        [Outlet]
        Client.Controls.PasswordQualityView pqvPassword { get; set; }

        [Outlet]
        Client.Controls.RDMPasswordView pvPassword { get; set; }

        [Outlet]
        AppKit.NSTreeController tcDocumentTypes { get; set; }

        void ReleaseDesignerOutlets ()
        {
            if (ovDocumentTypes != null) {
                ovDocumentTypes.Dispose ();
                ovDocumentTypes = null;
            }

            if (pqvPassword != null) {
                pqvPassword.Dispose ();
                pqvPassword = null;
            }

            if (pvPassword != null) {
                pvPassword.Dispose ();
                pvPassword = null;
            }

            if (tcDocumentTypes != null) {
                tcDocumentTypes.Dispose ();
                tcDocumentTypes = null;
            }
        }
    }
}
