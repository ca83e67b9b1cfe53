using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("RemoteDesktopConnectionAdvancedTabView")]
    partial class RemoteDesktopConnectionAdvancedTabView
    {
        void ReleaseDesignerOutlets ()
        {
        }
    }
}
