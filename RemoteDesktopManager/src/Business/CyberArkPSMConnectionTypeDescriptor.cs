/*
 * Describes CyberArk PSM as an embedded DevOps connection type that has no credentials of its own
 * and is excluded from the free edition. Its host accessors read and write
 * connection.CyberArkPSM.Host directly.
 */
using Daldevel.Platform;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CyberArkPSMConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public CyberArkPSMConnectionTypeDescriptor() : base(Properties.BusinessResources.ConnectionType_CyberArkPSM, ConnectionType.CyberArkPSM, SvgNames.CyberArkPSM)
        {
            ConnectionCategory = ConnectionCategory.Devops;

            SupportConnectionOverrides = true;
            SupportCredentialRepository = false;
            SupportCredentials = false;
            SupportExternal = false;
            SupportEmbedded = true;
            
            SupportHostRepository = HostTypeManager.IsRepositorySupported;
            IsExcludedFromFree = true;
        }

        public override string GetHost(Connection connection)
        {
            // The host is returned exactly as stored, with no port trimming or parsing.
            return connection.CyberArkPSM.Host;
        }

        public override void SetHost(Connection connection, string host)
        {
            connection.CyberArkPSM.Host = host;
        }
    }
}
