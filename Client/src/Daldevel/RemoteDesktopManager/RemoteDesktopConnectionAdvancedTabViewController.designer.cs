using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    partial class RemoteDesktopConnectionAdvancedTabViewController
    {
        void ReleaseDesignerOutlets ()
        {
        }
    }
}
