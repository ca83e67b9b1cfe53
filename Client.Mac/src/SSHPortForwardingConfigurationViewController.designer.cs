using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    partial class SSHPortForwardingConfigurationViewController
    {
        void ReleaseDesignerOutlets ()
        {
        }
    }
}
