using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("WaitProgressWindow")]
    partial class WaitProgressWindow
    {
        void ReleaseDesignerOutlets ()
        {
        }
    }
}
