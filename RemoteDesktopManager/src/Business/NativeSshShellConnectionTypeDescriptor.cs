/*
 * Implements the SSH shell connection type by mapping the generic host, domain, port, credential
 * and private-key operations onto the connection's Terminal settings. Host and port are joined as
 * "host:port" for display and split apart again by SetHostWithPort. PreparePrivateKey resolves a
 * linked or vault-found key connection, or the personal key. It then copies key material into
 * Terminal and override credentials into the host credentials before connecting.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class NativeSshShellConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        /// <summary>
        /// GetDefaultPort returns this value for every connection and ignores its argument.
        /// </summary>
        public const int SSHDefaultPort = 22;

        /// <summary>
        /// Capability flags for the base class: console category, embedded and external hosting,
        /// pre-connect, embedded reconnect, session recording, batch editing, network scan and
        /// logon without credentials.
        /// </summary>
        public NativeSshShellConnectionTypeDescriptor()
            : base(BusinessResources.ConnectionType_SSHShell, ConnectionType.SSHShell, SvgNames.SshTerminal)
        {
            SupportEmbedded = true;
            SupportPreConnect = true;
            SupportLogCloseExternal = ConnectionLogCloseMode.Choice;
            SupportPrivateKey = true;
            SupportNoCredentialLogon = true;
            SupportNetworkScan = true;
            ConnectionCategory = ConnectionCategory.Console;
            UniversalCategory = ConnectionUniversalCategory.Host;
            SupportReconnectEmbedded = true;
            SupportBatchEdit = true;
            SupportSessionRecording = true;
            SupportPAMCredential = true;
            SupportHostRepository = HostTypeManager.IsRepositorySupported;
            SupportExternal = true;
        }

        public override string[] Keywords { get { return new[] { "PUTTY", "SSH", "SHELL" }; } }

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

        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.Default)
        {
            // There is no anonymous case here: the stored Terminal password is returned as is, and
            // the resolving mode is not used.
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
            // A port is appended only when it is positive. For example, host "srv" with port 2222
            // gives "srv:2222", while port 0 gives just "srv". GetParameter returns this same
            // string.
            int port = GetHostPort(connection);
            string portStr = port > 0 ? ":" + port : string.Empty;
            return GetHost(connection) + portStr;
        }

        public override string GetParameter(Connection connection)
        {
            return GetHostWithPort(connection);
        }

        public override DataPrivateKey GetPrivateKey(Connection connection)
        {
            // Only SSHShell connections yield a key; a null connection or any other type gets
            // null, the same guard that SetPrivateKey uses.
            if (connection != null && connection.ConnectionType == ConnectionType.SSHShell)
            {
                return connection.Terminal.ToPrivateKey();
            }

            return null;
        }

        /// <summary>
        /// Follows the same flow as the FTP descriptor. It finds the referenced key connection,
        /// resolves its secrets, and then takes either external credentials or the key fields plus
        /// overrides. For MyPersonalPrivateKey it falls back to the personal key. With no
        /// sub-modes, every credential goes to HostUserName and HostPassword.
        /// </summary>
        public override void PreparePrivateKey(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            // Will contains the private key that we need to get information from.
            Connection privateKeyConnection = null;

            switch (connection.Terminal.PrivateKeyType)
            {
                case PrivateKeyType.PrivateKeyConnection:
                case PrivateKeyType.MyVaultPrivateKeyConnection:
                    privateKeyConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(connection.PrivateKeyConnectionID);
                    break;

                case PrivateKeyType.PrivateKeyFromVault:
                    // Only the vault search result's ID is used, and it is looked up again in the
                    // current data source. A null result passes a null ID to FindConnection.
                    var data = PrivateKeyManager.FindPrivateKeyInUserVault(connection.PrivateKeySearchString);
                    privateKeyConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(data?.ID);
                    break;
            }

            if (privateKeyConnection != null)
            {
                var engine = EngineCurrencyManager.EngineOrDefault(privateKeyConnection);
                // Passwords on the found connection are resolved before the external-credential
                // check and before any field is read from it.
                if (engine.DataSource.MustResolveSensitiveProperties)
                    engine.DataSource.ResolvePasswords(privateKeyConnection);

                if (PrivateKeyManager.IsExternalCredential(privateKeyConnection))
                {
                    // Overrides are applied to a copy, so the key connection object returned by
                    // the lookup keeps its own values.
                    privateKeyConnection = privateKeyConnection.Copy();
                    ConnectionOverrideManager.ApplyOverride(privateKeyConnection, OverrideMode.ForGetPasswords, true);
                    CredentialResolver resolver = CredentialTypeManager.ResolveCredentials(privateKeyConnection, connection, CredentialRepositoryDestination.Connection, CredentialResolveMode.Safe, true, null);

                    // When credentials cannot be resolved, the connection is left as it was.
                    if (resolver == null)
                    {
                        return;
                    }

                    // Only non-empty resolved values replace the current host credentials.
                    if (!String.IsNullOrEmpty(resolver.UserName))
                    {
                        connection.HostUserName = resolver.UserName;
                    }

                    if (!String.IsNullOrEmpty(resolver.Password))
                    {
                        connection.HostPassword = resolver.Password;
                    }
                    return;
                }

                privateKeyConnection = privateKeyConnection.Copy();
                ConnectionOverrideManager.ApplyOverride(privateKeyConnection, OverrideMode.ForGetPasswords, true);

                // Type, data, file name and passphrase settings come from the key connection. The
                // reference type (such as PrivateKeyConnection) is replaced by the key's own type.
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
            else if (connection.Terminal.PrivateKeyType == PrivateKeyType.MyPersonalPrivateKey)
            {
                // Use My Personal private key
                var privateKeyConnectionPersonal = TemplateManager.CreateMyPersonalPrivateKey();

                // The personal key is applied the same way, but without the resolve, copy and
                // override steps used for a linked key.
                connection.Terminal.PrivateKeyType = privateKeyConnectionPersonal.Credentials.PrivateKeyType;
                connection.Terminal.PrivateKeyData = privateKeyConnectionPersonal.Credentials.PrivateKeyData;
                connection.Terminal.PrivateKeyFileName = privateKeyConnectionPersonal.Credentials.PrivateKeyFileName;
                connection.Terminal.PrivateKeyPassPhrase = privateKeyConnectionPersonal.Credentials.PrivateKeyPassPhrase;
                connection.Terminal.PrivateKeyPromptForPassPhrase = privateKeyConnectionPersonal.Credentials.PrivateKeyPromptForPassPhrase;

                if (!string.IsNullOrEmpty(privateKeyConnectionPersonal.Credentials.PrivateKeyOverrideUsername))
                {
                    connection.HostUserName = privateKeyConnectionPersonal.Credentials.PrivateKeyOverrideUsername;
                }

                if (!string.IsNullOrEmpty(privateKeyConnectionPersonal.Credentials.PrivateKeyOverridePassword))
                {
                    connection.HostPassword = privateKeyConnectionPersonal.Credentials.PrivateKeyOverridePassword;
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

            // Returns true for any non-null connection, whatever the password value.
            connection.Terminal.Password = password;
            return true;
        }

        public override void SetHostPort(Connection connection, int port)
        {
            if (connection == null)
            {
                return;
            }

            // Negative ports are ignored, so when SetHostWithPort passes its -1 fallback, the
            // stored port is kept.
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
            // ConnectionBusinessHelper splits text such as "srv:2222" into a host and a port. The
            // -1 fallback given to ExtractPort is rejected by SetHostPort, so if that fallback is
            // returned, the current HostPort stays unchanged.
            SetHost(connection, ConnectionBusinessHelper.TrimPort(host));
            SetHostPort(connection, ConnectionBusinessHelper.ExtractPort(host, -1));
        }

        public override void SetPrivateKey(Connection connection, DataPrivateKey dataPrivateKey)
        {
            if (connection == null)
            {
                return;
            }

            if (connection.ConnectionType != ConnectionType.SSHShell)
            {
                return;
            }

            connection.Terminal.SetPrivateKey(dataPrivateKey);
        }
    }
}
