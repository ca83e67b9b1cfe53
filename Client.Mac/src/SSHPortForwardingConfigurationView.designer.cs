using Foundation;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("SSHPortForwardingConfigurationView")]
    public partial class SSHPortForwardingConfigurationView
    {
        void ReleaseDesignerOutlets ()
        {
        }
    }
}
