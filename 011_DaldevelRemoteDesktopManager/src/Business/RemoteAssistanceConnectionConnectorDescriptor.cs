using Daldevel.Crypto;
using Daldevel.RemoteDesktopManager.ConnectionServices;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Data.Linq;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Http;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Providers;
using Daldevel.RemoteDesktopManager.SshIdentification;
using Daldevel.RemoteDesktopManager.SharedComponents;
using Daldevel.Vault;
#if __DESKTOP__ || __MACOS__
using Daldevel.RemoteDesktopManager.UI.Forms;
#endif
using Daldevel.RemoteDesktopManager.WebConverter;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class RemoteAssistanceConnectionConnectorDescriptor : ConnectionConnectorDescriptor
    {
        public RemoteAssistanceConnectionConnectorDescriptor()
        {
        }
    }
}
