using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("RemoteDesktopConnectionDisplayTabView")]
    partial class RemoteDesktopConnectionDisplayTabView
    {
        void ReleaseDesignerOutlets ()
        {
        }
    }
}
