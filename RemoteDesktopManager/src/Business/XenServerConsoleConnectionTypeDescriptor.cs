/*
 * Maps the deprecated XenServer console connection type onto the connection's XenServer object,
 * which keeps host, port, user name and password in separate fields. GetHostWithPort combines the
 * host from GetHost with the stored port through ConnectionBusinessHelper.BuildHost. GetParameter
 * and GetHost both return the host field. Setting the host never changes the port, and this class
 * has no SetHostPort override.
 */
using Daldevel.RemoteDesktopManager.Managers;


namespace Daldevel.RemoteDesktopManager.Business
{
    public class XenServerConsoleConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public XenServerConsoleConnectionTypeDescriptor() :
            base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.ConnectionType_XenServer, ConnectionType.XenServer, SvgNames.XenServer)
        {
            this.SupportConnectionOverrides = true;
            this.ConnectionCategory = ConnectionCategory.GroupRemoteManagement;
            this.SupportConnectionOverrides = true;
            this.SupportCredentialRepository = true;
            this.SupportCredentials = true;
            this.SupportBuiltIn = true;
            this.SupportExternal = false;
            this.SupportHostRepository = HostTypeManager.IsRepositorySupported;
            this.IsDeprecated = true;
        }

        public override string[] Keywords
        {
            get
            {
                // Search terms for this type; each read builds a new array.
                return new string[] { "Citrix", "XenCenter" };
            }
        }

        public override string GetHost(Connection connection)
        {
            if (connection == null)
            {
                // Returns null for a null connection. GetHostWithPort still reads
                // connection.XenServer.Port itself, so it needs a non-null connection.
                return null;
            }

            return connection.XenServer.Host;
        }

        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.ResolveWithDescriptor)
        {
            return connection.XenServer.Password;
        }

        public override int GetHostPort(Connection connection)
        {
            // Returns the port exactly as stored, with no default substituted for zero.
            return connection.XenServer.Port;
        }

        public override string GetHostUserName(Connection connection)
        {
            return connection.XenServer.UserName;
        }

        public override string GetHostWithPort(Connection connection)
        {
            // The host comes from GetHost and the port from the XenServer object, so the two
            // always reflect the same stored settings.
            return ConnectionBusinessHelper.BuildHost(this.GetHost(connection), connection.XenServer.Port);
        }

        public override string GetParameter(Connection connection)
        {
            return connection.XenServer.Host;
        }

        public override void SetHost(Connection connection, string host)
        {
            if (connection == null)
            {
                // A null connection leaves nothing to update, so the call returns silently.
                return;
            }

            connection.XenServer.Host = host;
        }

        public override bool SetHostPassword(Connection connection, string password)
        {
            connection.XenServer.Password = password;
            // Always reports success after storing the password.
            return true;
        }

        public override void SetHostUserName(Connection connection, string userName)
        {
            connection.XenServer.UserName = userName;
        }
    }
}
