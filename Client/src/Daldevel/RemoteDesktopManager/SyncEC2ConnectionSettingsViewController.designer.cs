using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SyncEC2ConnectionSettingsViewController")]
    partial class SyncEC2ConnectionSettingsViewController
    {
        [Outlet]
        Client.Controls.RDMPasswordView pvSecretAccessKey { get; set; }

        [Action("butSelectDestinationGroupClick:")]
        partial void butSelectDestinationGroupClick(Foundation.NSObject sender);

        [Action("butSelectDestinationGroupMisMatchClick:")]
        partial void butSelectDestinationGroupMisMatchClick(Foundation.NSObject sender);

        [Action("butSelectTemplateClick:")]
        partial void butSelectTemplateClick(Foundation.NSObject sender);

        void ReleaseDesignerOutlets()
        {
            if (pvSecretAccessKey != null)
            {
                pvSecretAccessKey.Dispose();
                pvSecretAccessKey = null;
            }
        }
    }
}
