/*
 * Describes the SSH terminal connection type: the features it supports, where its host, port, user
 * name and password live (all on connection.Terminal), and how its private key is found. The
 * getters read Terminal directly and need a non-null connection, while the setters return quietly
 * on null. PreparePrivateKey resolves a key that points elsewhere (a linked entry, a private vault
 * entry or the user's personal default). It writes that key material, and sometimes the user name
 * and password, into the connection's Terminal.
 */
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SshTerminalConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public const int SSHDefaultPort = 22;

        /// <summary>
        /// Passes the type name, ConnectionType.SSHShell and its icons to the base; any support
        /// flag not set below keeps the base default.
        /// </summary>
        public SshTerminalConnectionTypeDescriptor() : base("SSHTerminal", ConnectionType.SSHShell, ImageResources.SessionSshTerminalSmall, ImageResources.SessionSshTerminalLarge)
        {
            this.SupportEmbedded = true;
            this.SupportPreConnect = true;
            this.SupportExternal = false;
            this.SupportLogCloseExternal = global::RemoteDesktopManager.AddOn.ConnectionLogCloseMode.OnClose;
            this.SupportPrivateKey = true;
            this.SupportPing = true;
            this.SupportNoCredentialLogon = true;
            this.SupportNetworkScan = true;
            this.SupportReconnectEmbedded = true;
            this.IsGeneral = true;
            this.SupportSessionRecording = true;
        }

        public override string[] Keywords
        {
            // Builds a new array on every read, so a caller that changes it affects no other
            // caller.
            get { return new string[] { "Keyword_Tool", "Keyword_Terminal", "Keyword_SSH" }; }
        }

        public override int GetDefaultPort(Connection connection)
        {
            // Always 22, whatever the connection holds; GetHostPort returns the stored port, which
            // can differ.
            return SshTerminalConnectionTypeDescriptor.SSHDefaultPort;
        }

        public override string GetHost(Connection connection)
        {
            return connection.Terminal.Host;
        }

        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.Default)
        {
            return connection.Terminal.Password;
        }

        public override int GetHostPort(Connection connection)
        {
            return connection.Terminal.HostPort;
        }

        public override string GetHostUserName(Connection connection)
        {
            return connection.Terminal.Username;
        }

        public override string GetHostWithPort(Connection connection)
        {
            int port = this.GetHostPort(connection);
            // A port of zero or less adds no suffix: host "srv" with port 2222 gives "srv:2222",
            // and with port 0 just "srv".
            string strPort = port > 0 ? ":" + port : string.Empty;
            return this.GetHost(connection) + strPort;
        }

        public override string GetParameter(Connection connection)
        {
            // The connector parameter is the same host[:port] text.
            return this.GetHostWithPort(connection);
        }

        public override DataPrivateKey GetPrivateKey(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            // Connections of any other type get no key from this descriptor.
            if (connection.ConnectionType != ConnectionType.SSHShell)
            {
                return null;
            }

            return connection.Terminal.ToPrivateKey();
        }

        public override void PreparePrivateKey(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            Connection connectionPrivateKey = null;

            // Link and PrivateVault look up the same PrivateKeyConnectionID in different services;
            // since the type has one value, at most one branch matches.
            if (connection.Terminal.PrivateKeyType == PrivateKeyType.Link)
            {
                connectionPrivateKey = Kernel.ConnectionService.FindConnection(connection.PrivateKeyConnectionID);
            }

            if (connection.Terminal.PrivateKeyType == PrivateKeyType.PrivateVault)
            {
                connectionPrivateKey = Kernel.PrivateConnectionService.FindConnection(connection.PrivateKeyConnectionID);
            }

            if (connectionPrivateKey != null)
            {
                // ApplyOverride runs on the object returned by Copy, and the key fields are read
                // after it, so the values written into Terminal include the overrides.
                connectionPrivateKey = connectionPrivateKey.Copy(null);
                Kernel.ConnectionOverrideService.ApplyOverride(connectionPrivateKey, OverrideMode.SearchMode, true);

                // PrivateKeyType is replaced with the source entry's type, so after this call the
                // connection no longer reports Link or PrivateVault.
                connection.Terminal.PrivateKeyType = connectionPrivateKey.Credentials.PrivateKeyType;
                connection.Terminal.PrivateKeyData = connectionPrivateKey.Credentials.PrivateKeyData;
                connection.Terminal.PrivateKeyFileName = connectionPrivateKey.Credentials.PrivateKeyFileName;
                connection.Terminal.PrivateKeyPassPhrase = connectionPrivateKey.Credentials.PrivateKeyPassPhrase;
                connection.Terminal.PrivateKeyPromptForPassPhrase = connectionPrivateKey.Credentials.PrivateKeyPromptForPassPhrase;

                // The user name and password are replaced only when the key entry supplies a
                // non-empty override; otherwise the connection keeps its own values.
                if (!string.IsNullOrEmpty(connectionPrivateKey.Credentials.PrivateKeyOverrideUsername))
                {
                    connection.Terminal.Username = connectionPrivateKey.Credentials.PrivateKeyOverrideUsername;
                }

                if (!string.IsNullOrEmpty(connectionPrivateKey.Credentials.PrivateKeyOverridePassword))
                {
                    connection.Terminal.Password = connectionPrivateKey.Credentials.PrivateKeyOverridePassword;
                }

                // Returning here skips the personal-default branch once a linked key has been
                // applied.
                return;
            }

            // This is also reached when a Link or PrivateVault lookup found nothing; such a
            // connection is left unchanged because its type is not MyDefault.
            if (connection.Terminal.PrivateKeyType != PrivateKeyType.MyDefault)
            {
                return;
            }

            // The personal key comes from TemplateService and is copied field by field, with the
            // same override rules as the linked case.
            Connection myPersonalPrivateKeyConnection = Kernel.TemplateService.CreateMyPersonalPrivateKey(false);
            {
                connection.Terminal.PrivateKeyType = myPersonalPrivateKeyConnection.Credentials.PrivateKeyType;
                connection.Terminal.PrivateKeyData = myPersonalPrivateKeyConnection.Credentials.PrivateKeyData;
                connection.Terminal.PrivateKeyFileName = myPersonalPrivateKeyConnection.Credentials.PrivateKeyFileName;
                connection.Terminal.PrivateKeyPassPhrase = myPersonalPrivateKeyConnection.Credentials.PrivateKeyPassPhrase;
                connection.Terminal.PrivateKeyPromptForPassPhrase = myPersonalPrivateKeyConnection.Credentials.PrivateKeyPromptForPassPhrase;

                if (!string.IsNullOrEmpty(myPersonalPrivateKeyConnection.Credentials.PrivateKeyOverrideUsername))
                {
                    connection.Terminal.Username = myPersonalPrivateKeyConnection.Credentials.PrivateKeyOverrideUsername;
                }

                if (!string.IsNullOrEmpty(myPersonalPrivateKeyConnection.Credentials.PrivateKeyOverridePassword))
                {
                    connection.Terminal.Password = myPersonalPrivateKeyConnection.Credentials.PrivateKeyOverridePassword;
                }
            }
        }

        public override void SetHost(Connection connection, string host)
        {
            if (connection == null)
            {
                return;
            }
            connection.Terminal.Host = host;
        }

        public override bool SetHostPassword(Connection connection, string password)
        {
            if (connection == null)
            {
                return false;
            }
            // Returns false only for a null connection; any password, including null, is stored.
            connection.Terminal.Password = password;
            return true;
        }

        public override void SetHostPort(Connection connection, int port)
        {
            if (connection == null)
            {
                return;
            }

            // Negative ports are ignored and the old value stays; zero is stored and then means
            // "no port" in GetHostWithPort.
            if (port < 0)
            {
                return;
            }

            connection.Terminal.HostPort = port;
        }

        public override void SetHostUserName(Connection connection, string username)
        {
            if (connection == null)
            {
                return;
            }
            connection.Terminal.Username = username;
        }

        public override void SetPrivateKey(Connection connection, DataPrivateKey dataPrivateKey)
        {
            if (connection == null)
            {
                return;
            }

            // Keys are stored only on SSHShell connections; other types are ignored silently.
            if (connection.ConnectionType != ConnectionType.SSHShell)
            {
                return;
            }

            connection.Terminal.SetPrivateKey(dataPrivateKey);
        }

        protected override BaseConnector CreateConnector(Core.IConnectorFactory connectorFactory, Connection connection, OpenConnectionMode openConnectionMode)
        {
            // Only this descriptor is passed to the factory; the connection and open mode are not
            // forwarded.
            return connectorFactory.ConnectorForConnectionTypeDescriptor(this, true, null);
        }
    }
}
