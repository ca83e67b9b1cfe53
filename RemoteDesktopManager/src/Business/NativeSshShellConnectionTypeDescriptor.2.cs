/*
 * Describes the SSH shell connection type, whose generic host, domain, port, user name, password
 * and private-key accessors all read and write the connection's Terminal settings. Host and port
 * are joined as "host:port" to form the connection parameter, and a combined string is split back
 * apart through ConnectionBusinessHelper when it is set. PreparePrivateKey takes a key from one of
 * three sources: a linked or searched key connection, an external credential, or the personal
 * vault. It copies the key fields into Terminal and any override credentials into the generic host
 * fields.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class NativeSshShellConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        #region Members

        /// <summary>
        /// GetDefaultPort returns this value. GetHostPort does not fall back to it and reports
        /// Terminal.HostPort as stored.
        /// </summary>
        public const int SSHDefaultPort = 22;

        #endregion

        #region Constructors

        public NativeSshShellConnectionTypeDescriptor() : base(BusinessResources.ConnectionType_SSHShell, ConnectionType.Shell, SvgNames.SshTerminal)
        {
            // The capabilities are fixed at construction. SupportHostRepository takes the value
            // that HostTypeManager.IsRepositorySupported has at that moment.
            SupportEmbedded = true;
            SupportPreConnect = true;
            SupportLogCloseExternal = ConnectionLogCloseMode.Allowed;
            SupportPrivateKey = true;
            SupportNoCredentialLogon = true;
            SupportNetworkScan = true;
            ConnectionCategory = ConnectionCategory.NetTerminal;
            UniversalCategory = ConnectionUniversalCategory.Terminal;
            SupportReconnectEmbedded = true;
            SupportBatchEdit = true;
            SupportSessionRecording = true;
            SupportPAMCredential = true;
            SupportHostRepository = HostTypeManager.IsRepositorySupported;
            // Shell sessions open embedded or in an outside terminal (the front end's external connector).
            SupportExternal = true;
        }

        #endregion

        #region Properties

        public override string[] Keywords
        {
            get
            {
                // A new array is built on every read, so a caller that changes it does not affect
                // later reads.
                return new [] { "PUTTY", "SSH", "SHELL" };
            }
        }

        #endregion

        #region Methods

        public override int GetDefaultPort(Connection connection)
        {
            // The same port is returned for every connection; the argument is not read.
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

        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.User)
        {
            return connection.Terminal.Password;
        }

        public override int GetHostPort(Connection connection)
        {
            // The stored port is returned as is, even when it is 0 or less; GetHostWithPort is
            // where such values are left out.
            return connection.Terminal.HostPort;
        }

        public override string GetHostUserName(Connection connection)
        {
            return connection.Terminal.Username;
        }

        public override string GetHostWithPort(Connection connection)
        {
            var port = GetHostPort(connection);
            // Example: host "srv" with HostPort 2222 gives "srv:2222". A HostPort of 0 or less
            // drops the suffix and gives "srv".
            var portString = port > 0 ? ":" + port.ToString() : string.Empty;

            return GetHost(connection) + portString;
        }

        public override string GetParameter(Connection connection)
        {
            // The parameter is the host:port form, so a non-default port is kept in the parameter
            // string.
            return GetHostWithPort(connection);
        }

        public override DataPrivateKey GetPrivateKey(Connection connection)
        {
            // The null-conditional comparison gives null for a null connection, and null is not
            // equal to Shell. A null connection therefore returns null without throwing.
            if (connection?.ConnectionType == ConnectionType.Shell)
            {
                return connection.Terminal.ToPrivateKey();
            }

            return null;
        }

        public override void PreparePrivateKey(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            Connection privateKeyConnection = null;

            // Only the linked-connection, credential and search key types look up a source
            // connection. Any other key type falls through to the personal-vault check below.
            switch (connection.Terminal.PrivateKeyType)
            {
                case PrivateKeyType.PrivateKeyConnection:
                case PrivateKeyType.IdentityFromCredential:
                    privateKeyConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(connection.PrivateKeyConnectionID);
                    break;
                case PrivateKeyType.IdentityFromSearch:
                    // The search result is turned into its ID and looked up again in the current
                    // data source. If the search finds nothing, the null-conditional passes a null
                    // ID to FindConnection.
                    privateKeyConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(PrivateKeyManager.FindPrivateKeyInUserVault(connection.PrivateKeySearchString)?.ID);
                    break;
            }

            // Once a source is found this branch always returns, so the personal-vault block below
            // runs only when no source connection resolved.
            if (privateKeyConnection != null)
            {
                var engine = EngineCurrencyManager.EngineOrDefault(privateKeyConnection);

                // Passwords are resolved through the engine that owns the source connection, and
                // only when that data source requires it. This happens before the copy and
                // override steps.
                if (engine.DataSource.MustResolveSensitiveProperties)
                {
                    engine.DataSource.ResolvePasswords(privateKeyConnection);
                }

                if (PrivateKeyManager.IsExternalCredential(privateKeyConnection))
                {
                    // Hierarchical overrides are applied to the result of Copy, and credential
                    // resolution then reads that overridden copy.
                    privateKeyConnection = privateKeyConnection.Copy(null);
                    ConnectionOverrideManager.ApplyOverride(privateKeyConnection, OverrideMode.Hierarchical);
                    var cr = CredentialTypeManager.ResolveCredentials(privateKeyConnection, connection, CredentialRepositoryDestination.Undefined, CredentialResolveMode.User, true, null, null, null);
                    if (cr == null)
                    {
                        // If resolution returns nothing, the connection is left unchanged.
                        return;
                    }
                    // An external credential supplies only a user name and a password, and an
                    // empty value never overwrites the connection's current one.
                    if (!string.IsNullOrEmpty(cr.UserName))
                    {
                        connection.HostUserName = cr.UserName;
                    }
                    if (!string.IsNullOrEmpty(cr.Password))
                    {
                        connection.HostPassword = cr.Password;
                    }
                }
                else
                {
                    privateKeyConnection = privateKeyConnection.Copy(null);
                    ConnectionOverrideManager.ApplyOverride(privateKeyConnection, OverrideMode.Hierarchical);

                    // A non-external source supplies the key itself, and its key type replaces the
                    // linked or search type on Terminal.
                    connection.Terminal.PrivateKeyType = privateKeyConnection.Credentials.PrivateKeyType;
                    connection.Terminal.PrivateKeyData = privateKeyConnection.Credentials.PrivateKeyData;
                    connection.Terminal.PrivateKeyFileName = privateKeyConnection.Credentials.PrivateKeyFileName;
                    connection.Terminal.PrivateKeyPassPhrase = privateKeyConnection.Credentials.PrivateKeyPassPhrase;
                    connection.Terminal.PrivateKeyPromptForPassPhrase = privateKeyConnection.Credentials.PrivateKeyPromptForPassPhrase;
                    if (!string.IsNullOrEmpty(privateKeyConnection.Credentials.PrivateKeyOverrideUsername))
                    {
                        connection.HostUserName = privateKeyConnection.Credentials.PrivateKeyOverrideUsername;
                    }
                    if (!string.IsNullOrEmpty(privateKeyConnection.Credentials.PrivateKeyOverridePassword))
                    {
                        connection.HostPassword = privateKeyConnection.Credentials.PrivateKeyOverridePassword;
                    }
                }

                return;
            }

            // A personal-vault key is built by TemplateManager instead of being looked up, and its
            // fields are copied the same way as a linked key's.
            if (connection.Terminal.PrivateKeyType == PrivateKeyType.PrivateKeyPersonalVault)
            {
                var currentConnection = TemplateManager.CreateMyPersonalPrivateKey(false);

                connection.Terminal.PrivateKeyType = currentConnection.Credentials.PrivateKeyType;
                connection.Terminal.PrivateKeyData = currentConnection.Credentials.PrivateKeyData;
                connection.Terminal.PrivateKeyFileName = currentConnection.Credentials.PrivateKeyFileName;
                connection.Terminal.PrivateKeyPassPhrase = currentConnection.Credentials.PrivateKeyPassPhrase;
                connection.Terminal.PrivateKeyPromptForPassPhrase = currentConnection.Credentials.PrivateKeyPromptForPassPhrase;
                if (!string.IsNullOrEmpty(currentConnection.Credentials.PrivateKeyOverrideUsername))
                {
                    connection.HostUserName = currentConnection.Credentials.PrivateKeyOverrideUsername;
                }
                if (!string.IsNullOrEmpty(currentConnection.Credentials.PrivateKeyOverridePassword))
                {
                    connection.HostPassword = currentConnection.Credentials.PrivateKeyOverridePassword;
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

            // There is no anonymous flag for this type, so the password is stored exactly as
            // given, including null.
            connection.Terminal.Password = password;
            return true;
        }

        public override void SetHostPort(Connection connection, int port)
        {
            if (connection == null)
            {
                return;
            }

            // Negative ports are ignored. A port of 0 is stored, and GetHostWithPort then leaves
            // it out of the host string.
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
            // Host and port are split by ConnectionBusinessHelper and stored through SetHost and
            // SetHostPort. A negative extracted port therefore leaves HostPort unchanged, and both
            // calls ignore a null connection.
            SetHost(connection, ConnectionBusinessHelper.TrimPort(host));
            SetHostPort(connection, ConnectionBusinessHelper.ExtractPort(host));
        }

        public override void SetPrivateKey(Connection connection, DataPrivateKey dataPrivateKey)
        {
            if (connection == null)
            {
                return;
            }

            // Key changes apply only to Shell connections, which matches the check in
            // GetPrivateKey.
            if (connection.ConnectionType != ConnectionType.Shell)
            {
                return;
            }

            connection.Terminal.SetPrivateKey(dataPrivateKey);
        }

        #endregion
    }
}
