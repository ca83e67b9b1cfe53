/*
 * Maps the deprecated iTerm connection type onto the connection's top-level Url, which holds the
 * host and an optional port together, and onto the ITerm object's user name and password. Reads
 * split that Url with ConnectionBusinessHelper: GetHost trims the port, GetHostPort extracts it,
 * and GetHostWithPort returns it as stored. Writes use the same single field: SetHost stores a
 * host without a port, while SetHostPort and SetHostWithPort store a Url that includes the port.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ITermConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public ITermConnectionTypeDescriptor() :
            base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.ConnectionType_Iterm, ConnectionType.ITerm, SvgNames.ITerm)
        {
            this.ConnectionCategory = ConnectionCategory.CommandLine;
            SupportReconnectEmbedded = true;
            this.IsDeprecated = true;
            this.SupportHostRepository = HostTypeManager.IsRepositorySupported;
        }

        public override string[] Keywords
        {
            get
            {
                return new[] { "SSH", "TELNET" };
            }
        }

        public override string GetHost(Connection connection)
        {
            return ConnectionBusinessHelper.TrimPort(connection.Url);
        }

        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.ResolveWithDescriptor)
        {
            return connection.ITerm.Password;
        }

        public override int GetHostPort(Connection connection)
        {
            // -1 is the fallback value passed to ExtractPort for a Url from which no port is
            // taken.
            return ConnectionBusinessHelper.ExtractPort(connection.Url, -1);
        }

        public override string GetHostUserName(Connection connection)
        {
            return connection.ITerm.UserName;
        }

        public override string GetHostWithPort(Connection connection)
        {
            return connection.Url;
        }
        public override void SetHost(Connection connection, string host)
        {
            if (connection == null)
            {
                return;
            }

            // The whole Url is replaced by the trimmed host, so a port stored there before is
            // dropped. Call SetHostPort afterwards to add one back.
            connection.Url = ConnectionBusinessHelper.TrimPort(host);
        }

        public override bool SetHostPassword(Connection connection, string password)
        {
            connection.ITerm.Password = password;
            return true;
        }

        /// <summary>
        /// Rebuilds the Url from the current host with the new port and passes it through SetHostWithPort,
        /// which keeps the port in the Url.
        /// </summary>
        public override void SetHostPort(Connection connection, int port)
        {
            // Unlike SetHostWithPort, this method reads connection.Url before any null check, so
            // it needs a non-null connection.
            SetHostWithPort(connection, ConnectionBusinessHelper.BuildHost(ConnectionBusinessHelper.TrimPort(connection.Url), port));
        }

        public override void SetHostUserName(Connection connection, string userName)
        {
            connection.ITerm.UserName = userName;
        }

        public override void SetHostWithPort(Connection connection, string host)
        {
            if (connection == null)
            {
                return;
            }

            // The value is stored untrimmed, so any port it contains becomes what GetHostPort
            // later returns.
            connection.Url = host;
        }
    }
}
