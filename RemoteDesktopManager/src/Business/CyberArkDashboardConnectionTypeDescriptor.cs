/*
 * Maps the base descriptor's generic host, user name and password accessors onto the connection's
 * CyberArkDashboard settings object. It also flags the type as an embedded password-category entry
 * with IsExcludedFromFree set and overrides enabled.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CyberArkDashboardConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public CyberArkDashboardConnectionTypeDescriptor()
            : base(BusinessResources.ConnectionType_CyberArkDashboard, ConnectionType.CyberArkDashboard, SvgNames.CyberArk)
        {
            this.SupportConnectionOverrides = true;
            this.ConnectionCategory = ConnectionCategory.Password;
            this.SupportExternal = false;
            this.SupportCredentials = false;
            this.SupportEmbedded = true;
            this.IsExcludedFromFree = true;
        }

        public override string GetHost(Connection connection)
        {
            return connection.CyberArkDashboard.Host;
        }

        /// <summary>
        /// Only this getter accepts a null connection, returning an empty string. The other
        /// accessors in this class read or write through the connection directly, so callers must
        /// pass a non-null connection to them.
        /// </summary>
        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.Preview)
        {
            if (connection == null)
            {
                return string.Empty;
            }
            return connection.CyberArkDashboard.Password;
        }

        public override string GetHostUserName(Connection connection)
        {
            return connection.CyberArkDashboard.Username;
        }

        public override void SetHost(Connection connection, string host)
        {
            connection.CyberArkDashboard.Host = host;
        }

        /// <summary>
        /// Returns false when the connection or its dashboard settings are null, so the caller can
        /// tell the password was not stored. Returns true after the assignment.
        /// </summary>
        public override bool SetHostPassword(Connection connection, string password)
        {
            if (connection?.CyberArkDashboard == null)
                return false;
            connection.CyberArkDashboard.Password = password;
            return true;
        }

        public override void SetHostUserName(Connection connection, string userName)
        {
            connection.CyberArkDashboard.Username = userName;
        }
    }
}
