using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("TodoTableView")]
    partial class TodoTableView
    {
        void ReleaseDesignerOutlets()
        {
        }
    }
}
