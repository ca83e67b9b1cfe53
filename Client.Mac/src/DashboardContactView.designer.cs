using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DashboardContactView")]
    partial class DashboardContactView
    {
        void ReleaseDesignerOutlets()
        {
        }
    }
}
