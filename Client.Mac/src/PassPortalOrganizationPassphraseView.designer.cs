using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    partial class PassPortalOrganizationPassphraseViewController
    {
    }

    partial class PassPortalOrganizationPassphraseView
    {
    }
}
