using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    partial class PassPortalTwoFactorViewController
    {
    }

    partial class PassPortalTwoFactorView
    {
    }
}
