using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("RemoteDesktopConnectionConnectionTabView")]
    partial class RemoteDesktopConnectionConnectionTabView
    {
        void ReleaseDesignerOutlets ()
        {
        }
    }
}
