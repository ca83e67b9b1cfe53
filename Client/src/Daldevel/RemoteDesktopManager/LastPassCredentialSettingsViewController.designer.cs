using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    partial class LastPassCredentialSettingsViewController
    {
        [Outlet]
        Client.Controls.RDMPasswordView pvPassword { get; set; }

        [Action ("butBrowseClick:")]
        partial void butBrowseClick (Foundation.NSObject sender);

        void ReleaseDesignerOutlets ()
        {
            if (pvPassword != null) {
                pvPassword.Dispose ();
                pvPassword = null;
            }
        }
    }
}
