using System.CodeDom.Compiler;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("PortGeneratorView")]
    partial class PortGeneratorView
    {
        private void ReleaseDesignerOutlets()
        {
        }
    }
}
