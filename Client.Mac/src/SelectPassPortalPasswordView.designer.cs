using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    partial class SelectPassPortalPasswordView
    {
    }
}
