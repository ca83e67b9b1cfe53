/*
 * Describes the CyberArk machine entry type, which uses the dashboard label and turns off
 * overrides, credentials, repositories, embedded and external modes. The entry's name serves as
 * both host and user name. Before connecting, CyberArkDashboardManager transforms the entry using
 * the current data source.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CyberArkMachineConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public CyberArkMachineConnectionTypeDescriptor() : base(BusinessResources.ConnectionType_CyberArkDashboard, ConnectionType.CyberArkMachine, SvgNames.CyberArkMachine)
        {
            this.ConnectionCategory = ConnectionCategory.Others;
            this.SupportConnectionOverrides = false;
            this.SupportCredentialRepository = false;
            this.SupportCredentials = false;
            this.SupportEmbedded = false;
            this.SupportExternal = false;
            this.SupportHostRepository = false;
        }

        public override string GetHost(Connection connection)
        {
            return connection?.Name;
        }

        public override string GetHostUserName(Connection connection)
        {
            return connection?.Name;
        }

        public override Connection TransformBeforeConnect(Connection connection)
        {
            // Any data source other than CyberArk yields null, so the entry cannot be transformed.
            if (ConnectionManager.DataSource is not CyberArkConnectionDataSource cyberArkConnectionDataSource)
            {
                return null;
            }

            return CyberArkDashboardManager.Transform(cyberArkConnectionDataSource, connection);
        }
    }
}
