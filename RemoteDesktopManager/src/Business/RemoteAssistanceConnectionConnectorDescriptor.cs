using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
#if __DESKTOP__ || __MACOS__
using Daldevel.RemoteDesktopManager.UI.Forms;
#endif

namespace Daldevel.RemoteDesktopManager.Business
{
    public class RemoteAssistanceConnectionConnectorDescriptor : ConnectionConnectorDescriptor
    {
        public RemoteAssistanceConnectionConnectorDescriptor()
        {
        }
    }
}
