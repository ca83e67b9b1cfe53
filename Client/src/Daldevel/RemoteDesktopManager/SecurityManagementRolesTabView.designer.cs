using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SecurityManagementRolesTabView")]
    partial class SecurityManagementRolesTabView
    {
        void ReleaseDesignerOutlets()
        {
        }
    }
}
