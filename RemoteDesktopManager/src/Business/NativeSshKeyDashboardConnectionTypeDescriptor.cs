/*
 * Describes the embedded SSH key dashboard connection type, which keeps its host, port, domain,
 * user name, password and key in the connection's Terminal settings. The getters and setters map
 * the generic host properties onto those fields, and GetParameter formats the host with an
 * optional port. Before connecting, PreparePrivateKey finds where the key comes from (another
 * entry, the user vault or the personal key profile). It then copies that key, plus any override
 * user name and password, into Terminal.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class NativeSshKeyDashboardConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        /// <summary>
        /// GetDefaultPort returns this value for every entry. The stored HostPort is separate, and
        /// GetHostWithPort leaves it out when it is 0.
        /// </summary>
        public const int SSHDefaultPort = 22;

        public NativeSshKeyDashboardConnectionTypeDescriptor() : base(BusinessResources.ConnectionType_SSHKeyDashboard, ConnectionType.SSHKeyDashboard, SvgNames.SSHKey)
        {
            SupportEmbedded = true;
            SupportPreConnect = true;
            SupportLogCloseExternal = ConnectionLogCloseMode.OnManualExit;
            SupportPrivateKey = true;
            SupportNoCredentialLogon = true;

            ConnectionCategory = ConnectionCategory.Shell;

            SupportReconnectEmbedded = true;
            SupportBatchEdit = true;

            // Evaluated once, when the descriptor instance is constructed.
            SupportHostRepository = HostTypeManager.IsRepositorySupported;

            SupportExternal = false;
        }

        /// <summary>
        /// A new array is built on each read, so a caller that modifies it does not affect later
        /// reads.
        /// </summary>
        public override string[] Keywords
        {
            get
            {
                return new string[]
                {
                    "SSH", "KEY", "AUTHORIZATION"
                };
            }
        }

        public override int GetDefaultPort(Connection connection)
        {
            return SSHDefaultPort;
        }

        public override string GetHost(Connection connection)
        {
            return connection.Terminal.Host;
        }

        public override string GetHostDomain(Connection connection)
        {
            return connection.Terminal.Domain;
        }

        /// <summary>
        /// The resolving mode is not used here; the stored Terminal password is returned as it is.
        /// </summary>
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
            int port = GetHostPort(connection);
            // A port of 0 or less is dropped. Host "srv" with port 2222 gives "srv:2222", and with
            // port 0 it gives just "srv".
            string strPort = port > 0 ? ":" + port : string.Empty;

            return GetHost(connection) + strPort;
        }

        public override string GetParameter(Connection connection)
        {
            return GetHostWithPort(connection);
        }

        public override DataPrivateKey GetPrivateKey(Connection connection)
        {
            // Only entries of this connection type yield a key; a null connection or any other
            // type yields null.
            return connection != null && connection.ConnectionType == ConnectionType.SSHKeyDashboard ? connection.Terminal.ToPrivateKey() : null;
        }

        /// <summary>
        /// Copies key material onto the entry before it connects. The Terminal's key fields are
        /// replaced when a source is found (for an external credential, by the key it resolves, if
        /// any), and user name and password are replaced only by non-empty values from that source.
        /// </summary>
        public override void PreparePrivateKey(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            // Only the Connection, UnlockedPrivateKey and UserVault key types look up a source
            // entry. For every other type this stays null, and only MyPersonalPrivateKey is
            // handled further down.
            Connection privateKeyConnection = null;

            switch (connection.Terminal.PrivateKeyType)
            {
                case PrivateKeyType.Connection:
                case PrivateKeyType.UnlockedPrivateKey:
                    // Both key types point at the source entry directly through the stored
                    // PrivateKeyConnectionID.
                    privateKeyConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(connection.PrivateKeyConnectionID);

                    break;

                case PrivateKeyType.UserVault:
                    // The user vault is searched with the stored search string. The ?. passes a
                    // null ID on to FindConnection when the search returns nothing.
                    privateKeyConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(PrivateKeyManager.FindPrivateKeyInUserVault(connection.PrivateKeySearchString)?.ID);

                    break;
            }

            if (privateKeyConnection != null)
            {
                // Uses the engine for the source entry, or the default engine.
                var engine = EngineCurrencyManager.EngineOrDefault(privateKeyConnection);

                // Sensitive values on the source entry are resolved first, so the fields read from
                // it below carry usable values.
                if (engine.DataSource.MustResolveSensitiveProperties)
                {
                    engine.DataSource.ResolvePasswords(privateKeyConnection);
                }

                if (PrivateKeyManager.IsExternalCredential(privateKeyConnection))
                {
                    // Launch overrides are applied to the result of Copy, not to the entry that
                    // FindConnection returned.
                    privateKeyConnection = (Connection)privateKeyConnection.Copy(null);

                    ConnectionOverrideManager.ApplyOverride(privateKeyConnection, OverrideMode.Launch, true);

                    // Credentials are resolved in Safe mode, with this connection as the target
                    // entry.
                    var credentials = CredentialTypeManager.ResolveCredentials(privateKeyConnection, connection, CredentialRepositoryDestination.Connection, CredentialResolveMode.Safe, true, null);

                    if (credentials == null)
                    {
                        // Without resolved credentials the method stops, and the connection keeps
                        // its own key fields, user name and password.
                        return;
                    }

                    // A key the credential resolved (a retrieved vault key) replaces the
                    // Terminal's key fields; without one they stay.
                    connection.Terminal.SetPrivateKey(credentials.DataPrivateKey);

                    if (!string.IsNullOrEmpty(credentials.UserName))
                    {
                        connection.HostUserName = credentials.UserName;
                    }

                    if (!string.IsNullOrEmpty(credentials.Password))
                    {
                        connection.HostPassword = credentials.Password;
                    }
                }
                else
                {
                    // This branch handles an ordinary key entry. After launch overrides, its
                    // Credentials key fields replace all five Terminal key fields. That includes
                    // PrivateKeyType, so Terminal now describes the key itself instead of pointing
                    // to another entry.
                    privateKeyConnection = (Connection)privateKeyConnection.Copy(null);

                    ConnectionOverrideManager.ApplyOverride(privateKeyConnection, OverrideMode.Launch, true);

                    connection.Terminal.PrivateKeyType = privateKeyConnection.Credentials.PrivateKeyType;
                    connection.Terminal.PrivateKeyData = privateKeyConnection.Credentials.PrivateKeyData;
                    connection.Terminal.PrivateKeyFileName = privateKeyConnection.Credentials.PrivateKeyFileName;
                    connection.Terminal.PrivateKeyPassPhrase = privateKeyConnection.Credentials.PrivateKeyPassPhrase;
                    connection.Terminal.PrivateKeyPromptForPassPhrase = privateKeyConnection.Credentials.PrivateKeyPromptForPassPhrase;

                    // The override user name and password are copied only when non-empty, so an
                    // empty override keeps the connection's own values.
                    if (!string.IsNullOrEmpty(privateKeyConnection.Credentials.PrivateKeyOverrideUsername))
                    {
                        connection.HostUserName = privateKeyConnection.Credentials.PrivateKeyOverrideUsername;
                    }

                    if (!string.IsNullOrEmpty(privateKeyConnection.Credentials.PrivateKeyOverridePassword))
                    {
                        connection.HostPassword = privateKeyConnection.Credentials.PrivateKeyOverridePassword;
                    }
                }
            }
            else if (connection.Terminal.PrivateKeyType == PrivateKeyType.MyPersonalPrivateKey)
            {
                // The personal key profile is built again on each call. Its fields are copied in
                // the same way as those of a stored key entry.
                var defaultProfile = TemplateManager.CreateMyPersonalPrivateKey(false);

                connection.Terminal.PrivateKeyType = defaultProfile.Credentials.PrivateKeyType;
                connection.Terminal.PrivateKeyData = defaultProfile.Credentials.PrivateKeyData;
                connection.Terminal.PrivateKeyFileName = defaultProfile.Credentials.PrivateKeyFileName;
                connection.Terminal.PrivateKeyPassPhrase = defaultProfile.Credentials.PrivateKeyPassPhrase;
                connection.Terminal.PrivateKeyPromptForPassPhrase = defaultProfile.Credentials.PrivateKeyPromptForPassPhrase;

                if (!string.IsNullOrEmpty(defaultProfile.Credentials.PrivateKeyOverrideUsername))
                {
                    connection.HostUserName = defaultProfile.Credentials.PrivateKeyOverrideUsername;
                }

                if (!string.IsNullOrEmpty(defaultProfile.Credentials.PrivateKeyOverridePassword))
                {
                    connection.HostPassword = defaultProfile.Credentials.PrivateKeyOverridePassword;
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

        public override void SetHostDomain(Connection connection, string domain)
        {
            if (connection == null)
            {
                return;
            }

            connection.Terminal.Domain = domain;
        }

        public override bool SetHostPassword(Connection connection, string password)
        {
            if (connection == null)
            {
                return false;
            }

            // Returns true whenever a connection is given, and false only for null.
            connection.Terminal.Password = password;
            return true;
        }

        public override void SetHostPort(Connection connection, int port)
        {
            if (connection == null)
            {
                return;
            }

            // Negative ports are ignored. When ExtractPort returns the -1 default that
            // SetHostWithPort passes, HostPort keeps its current value.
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

        public override void SetHostWithPort(Connection connection, string host)
        {
            // The host is stored without its port part, and a port is stored only when one is
            // extracted from the same string.
            this.SetHost(connection, ConnectionBusinessHelper.TrimPort(host));
            this.SetHostPort(connection, ConnectionBusinessHelper.ExtractPort(host, -1));
        }

        public override void SetPrivateKey(Connection connection, DataPrivateKey dataPrivateKey)
        {
            if (connection == null)
            {
                return;
            }

            // Keys are written only into entries of this connection type, the same check that
            // GetPrivateKey makes.
            if (connection.ConnectionType != ConnectionType.SSHKeyDashboard)
            {
                return;
            }

            connection.Terminal.SetPrivateKey(dataPrivateKey);
        }
    }
}
