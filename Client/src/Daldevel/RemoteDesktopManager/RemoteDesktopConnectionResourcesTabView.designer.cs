using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("RemoteDesktopConnectionResourcesTabView")]
    partial class RemoteDesktopConnectionResourcesTabView
    {
        void ReleaseDesignerOutlets ()
        {
        }
    }
}
