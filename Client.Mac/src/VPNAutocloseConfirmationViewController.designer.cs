using Foundation;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
    partial class VPNAutocloseConfirmationViewController
    {
        void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }
        }
    }
}
