/*
 * Registers the script dashboard connection type with its localized name, enum value and icon. The
 * constructor then sets its capability flags: connection overrides and embedded display on,
 * external display and credentials off, and category Detached.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ScriptDashboardConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public ScriptDashboardConnectionTypeDescriptor()
            : base(
                Daldevel.RemoteDesktopManager.Properties.BusinessResources.ConnectionType_ScriptDashboard, ConnectionType.ScriptDashboard, SvgNames.ScriptDashboard)
        {
            this.SupportConnectionOverrides = true;
            this.ConnectionCategory = ConnectionCategory.Detached;
            this.SupportExternal = false;
            this.SupportCredentials = false;
            this.SupportEmbedded = true;
        }
    }
}
