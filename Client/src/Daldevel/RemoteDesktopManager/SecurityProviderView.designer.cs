using System.CodeDom.Compiler;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("SecurityProviderView")]
    partial class SecurityProviderView
    {
        private void ReleaseDesignerOutlets()
        {
        }
    }
}
