/*
 * Describes the Shortcut connection type, which belongs to the General category and only sets
 * capability flags. It turns off opening, monitor selection, external mode, credentials, the
 * credential repository, connection overrides and ping, and turns on navigate-to.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ShortcutConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public ShortcutConnectionTypeDescriptor()
            : base(BusinessResources.ConnectionType_Shortcut, ConnectionType.Shortcut, SvgNames.Shortcut)
        {
            this.SupportConnectionOverrides = false;
            ConnectionCategory = ConnectionCategory.General;
            this.SupportOpen = false;
            this.SupportMonitorSelection = false;
            this.SupportExternal = false;
            this.SupportCredentials = false;
            this.SupportCredentialRepository = false;
            this.SupportConnectionOverrides = false;
            this.SupportPing = false;
            this.SupportNavigateTo = true;
        }
    }
}
