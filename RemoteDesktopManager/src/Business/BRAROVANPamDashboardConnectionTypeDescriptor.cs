/*
 * Describes the BRAROVAN PAM dashboard connection type to the rest of the program. The constructor
 * fixes its display name, type value, icon, category and support flags. The overrides send host
 * and user name reads and writes to the connection's BrarovanPamDashboard object. Only those two
 * fields are mapped in this class.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class BRAROVANPamDashboardConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public BRAROVANPamDashboardConnectionTypeDescriptor() :
            base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.ConnectionType_BRAROVANPamDashboard, ConnectionType.BRAROVANPamDashboard, SvgNames.PAM)
        {
            this.ConnectionCategory = ConnectionCategory.CloudInfrastructure;
            this.SupportConnectionOverrides = true;
            this.SupportExternal = false;
            // The flag copies HostTypeManager's value once, at construction, so this descriptor
            // instance keeps that value for its lifetime.
            this.SupportHostRepository = HostTypeManager.IsRepositorySupported;
        }

        public override string[] Keywords
        {
            get
            {
                // Each read builds a new array, so a caller that changes its contents does not
                // affect later reads.
                return new string[] { "BRAROVAN" };
            }
        }

        public override string GetHost(Connection connection)
        {
            return connection.BrarovanPamDashboard.Host;
        }

        public override string GetHostUserName(Connection connection)
        {
            return connection.BrarovanPamDashboard.Username;
        }

        public override void SetHost(Connection connection, string host)
        {
            connection.BrarovanPamDashboard.Host = host;
        }

        public override void SetHostUserName(Connection connection, string userName)
        {
            connection.BrarovanPamDashboard.Username = userName;
        }
    }
}
