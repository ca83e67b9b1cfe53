using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SecurityManagementGroupsTabView")]
    partial class SecurityManagementGroupsTabView
    {
        void ReleaseDesignerOutlets()
        {
        }
    }
}
