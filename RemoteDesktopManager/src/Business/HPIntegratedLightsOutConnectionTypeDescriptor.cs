/*
 * Describes the HP Integrated Lights-Out connection type: it sets the supported features and reads
 * and writes host, port, user name and password on the connection's HPIntegratedLightsOut
 * settings. The port can be held in a separate Port field or as a suffix of the Host text, and the
 * getters check the field first, then fall back to the host text.
 */
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;


namespace Daldevel.RemoteDesktopManager.Business
{
    public class HPIntegratedLightsOutConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public HPIntegratedLightsOutConnectionTypeDescriptor() : base(Properties.BusinessResources.ConnectionType_HPIntegratedLightsOut,
                                                                      ConnectionType.HPIntegratedLightsOut,
                                                                      SvgNames.HPIntegratedLightsOut)
        {
            SupportExternal = false;
            SupportEmbedded = true;
            SupportFullscreen = true;
            SupportSessionRecording = true;
            ConnectionCategory = ConnectionCategory.None;
            UniversalCategory = ConnectionUniversalCategory.None;
        }

        /// <summary>
        /// GetDefaultPort returns 443 for every connection.
        /// </summary>
        public static int DefaultPort
        {
            get { return 443; }
        }

        public override string[] Keywords
        {
            get { return new[] { "HP", "ILO" }; }
        }

        public override int GetDefaultPort(Connection connection)
        {
            return DefaultPort;
        }

        /// <summary>
        /// A null connection gives null; otherwise any port suffix is trimmed from the stored host.
        /// </summary>
        public override string GetHost(Connection connection)
        {
            if (connection == null)
                return null;
            return ConnectionBusinessHelper.TrimPort(connection.HPIntegratedLightsOut.Host);
        }

        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.CheckList)
        {
            if (connection == null)
                return null;
            return connection.HPIntegratedLightsOut.Password;
        }

        /// <summary>
        /// A positive Port field wins; otherwise the port is extracted from the host text. Example:
        /// Port 0 with host "ilo:8443" gives 8443, and Port 8443 is returned directly.
        /// </summary>
        public override int GetHostPort(Connection connection)
        {
            if (connection == null)
                return 0;
            if (connection.HPIntegratedLightsOut.Port > 0)
                return connection.HPIntegratedLightsOut.Port;
            return ConnectionBusinessHelper.ExtractPort(connection.HPIntegratedLightsOut.Host);
        }

        public override string GetHostUserName(Connection connection)
        {
            if (connection == null)
                return null;
            return connection.HPIntegratedLightsOut.Username;
        }

        /// <summary>
        /// Host and Port are joined with a colon only when Port is positive; otherwise the stored
        /// host is returned as is, and it may already carry a port.
        /// </summary>
        public override string GetHostWithPort(Connection connection)
        {
            if (connection == null)
                return null;
            if (connection.HPIntegratedLightsOut.Port > 0)
                return connection.HPIntegratedLightsOut.Host + ":" + connection.HPIntegratedLightsOut.Port;
            return connection.HPIntegratedLightsOut.Host;
        }

        /// <summary>
        /// The sub-type is ignored, and only the connection type is compared.
        /// </summary>
        public override bool IsOfType(ConnectionType connectionType, string connectionSubType)
        {
            return base.ConnectionType == connectionType;
        }

        public override void SetHost(Connection connection, string host)
        {
            if (connection == null)
                return;
            connection.HPIntegratedLightsOut.Host = ConnectionBusinessHelper.TrimPort(host);
        }

        public override bool SetHostPassword(Connection connection, string password)
        {
            if (connection == null)
                return false;
            connection.HPIntegratedLightsOut.Password = password;
            return true;
        }

        /// <summary>
        /// The port is written into the Host text, not into the Port field: BuildHost appends the
        /// new port to the host after its old port suffix is trimmed.
        /// </summary>
        public override void SetHostPort(Connection connection, int port)
        {
            if (connection == null)
                return;
            connection.HPIntegratedLightsOut.Host = ConnectionBusinessHelper.BuildHost(
                                                                                        ConnectionBusinessHelper.TrimPort(connection.HPIntegratedLightsOut.Host),
                port);
        }

        /// <summary>
        /// The connection is dereferenced directly, so it must not be null.
        /// </summary>
        public override void SetHostUserName(Connection connection, string userName)
        {
            connection.HPIntegratedLightsOut.Username = userName;
        }

        /// <summary>
        /// The text is stored unchanged, so any port suffix stays in Host and the Port field is
        /// left untouched.
        /// </summary>
        public override void SetHostWithPort(Connection connection, string host)
        {
            if(connection == null)
                return;
            connection.HPIntegratedLightsOut.Host = host;
        }
    }
}
