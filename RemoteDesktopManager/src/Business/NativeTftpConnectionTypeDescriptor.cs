/*
 * Describes the built-in, embedded TFTP entry type in the network category, whose settings live on
 * connection.Ftp. The credential accessors are tied to the Anonymous flag: anonymous entries
 * report no user name or password, and setting a non-empty one clears the flag. PreparePrivateKey
 * turns a key that points elsewhere (another entry, a vault entry or the personal key) into
 * concrete key fields on connection.Ftp. GetPrivateKey builds its result from connection.Ftp
 * through ToPrivateKey.
 */
using static Daldevel.RemoteDesktopManager.Business.Repository;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class NativeTftpConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public NativeTftpConnectionTypeDescriptor() : base(BusinessResources.ConnectionType_TFtp, ConnectionType.NativeTftp, SvgNames.TFTP)
        {
            this.SupportExternal = false;
            this.SupportConnectionOverrides = true;
            this.SupportBuiltIn = true;
            this.SupportPrivateKey = true;
            this.ConnectionCategory = ConnectionCategory.Network;
            this.SupportLogCloseEmbedded = ConnectionLogCloseMode.KeepOpenAlways;
            this.SupportEmbedded = true;
            this.SupportHostRepository = HostTypeManager.IsRepositorySupported;
        }

        /// <summary>
        /// Returns a new array on each read, offering "Native TFTP" as a search keyword.
        /// </summary>
        public override string[] Keywords
        {
            get
            {
                return new[]
                {
                    "Native TFTP"
                };
            }
        }

        public override string GetHost(Connection connection)
        {
            return connection.Ftp.Host;
        }

        /// <summary>
        /// Returns null for a null connection and for anonymous entries, even when a password is
        /// stored; Anonymous true with Password set still gives null.
        /// </summary>
        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.Auto)
        {
            if (connection==null || connection.Ftp.Anonymous)
            {
                return null;
            }
            return connection.Ftp.Password;
        }

        /// <summary>
        /// -1 marks a null connection; otherwise the stored port is returned as it is, including 0.
        /// </summary>
        public override int GetHostPort(Connection connection)
        {
            if (connection == null)
            {
                return -1;
            }
            return connection.Ftp.Port;
        }

        public override string GetHostUserName(Connection connection)
        {
            if (connection == null || connection.Ftp.Anonymous)
            {
                return null;
            }
            return connection.Ftp.UserName;
        }

        /// <summary>
        /// A non-empty session name takes precedence; otherwise the host is used as the parameter.
        /// </summary>
        public override string GetParameter(Connection connection)
        {
            if (!string.IsNullOrEmpty(connection.Ftp.SessionName))
            {
                return connection.Ftp.SessionName;
            }
            return connection.Ftp.Host;
        }

        /// <summary>
        /// Only NativeTftp connections yield a key; any other type gives null.
        /// </summary>
        public override DataPrivateKey GetPrivateKey(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }
            if (connection.ConnectionType != ConnectionType.NativeTftp)
            {
                return null;
            }
            return connection.Ftp.ToPrivateKey();
        }

        public override void PreparePrivateKey(Connection connection)
        {
            if (connection == null)
                return;

            // Only the Connection and Vault key types look up a source entry, each in its own
            // engine, by PrivateKeyConnectionID; for any other type connSafeKey stays null.
            Connection connSafeKey = null;
            if (connection.Ftp.PrivateKeyType == PrivateKeyType.Connection)
                connSafeKey = EngineCurrencyManager.DataSourceEngine.FindConnection(connection.PrivateKeyConnectionID);
            if (connection.Ftp.PrivateKeyType == PrivateKeyType.Vault)
                connSafeKey = EngineCurrencyManager.PrivateVaultEngine.FindConnection(connection.PrivateKeyConnectionID);

            // If the lookup finds nothing, no fields are copied and control falls through to the
            // personal-key check. That check does not match Connection or Vault, so the entry is
            // left unchanged.
            if (connSafeKey != null)
            {
                ConnectionEngine srcEngine = EngineCurrencyManager.EngineOrDefault(connSafeKey);
                // Passwords are resolved on the found entry, through the engine that owns it, only
                // when its data source requires it, and before Copy is called.
                if (srcEngine.DataSource.MustResolveSensitiveProperties)
                {
                    srcEngine.DataSource.ResolvePasswords(connSafeKey);
                }
                // The credentials override is applied to the result of Copy rather than to the
                // entry held by the engine.
                connSafeKey = connSafeKey.Copy();
                ConnectionOverrideManager.ApplyOverride(connSafeKey, OverrideMode.Credentials, true, null);

                // PrivateKeyType is overwritten with the source's own key type, so afterwards it
                // holds that type instead of the reference.
                connection.Ftp.PrivateKeyType = connSafeKey.Credentials.PrivateKeyType;
                connection.Ftp.PrivateKeyData = connSafeKey.Credentials.PrivateKeyData;
                connection.Ftp.PrivateKeyFileName = connSafeKey.Credentials.PrivateKeyFileName;
                connection.Ftp.PrivateKeyPassPhrase = connSafeKey.Credentials.PrivateKeyPassPhrase;
                connection.Ftp.PrivateKeyPromptForPassPhrase = connSafeKey.Credentials.PrivateKeyPromptForPassPhrase;
                // The override user name and password replace the SSH credentials only when
                // non-empty; otherwise the existing FtpSshUserName and FtpSshPassword are kept.
                if (!string.IsNullOrEmpty(connSafeKey.Credentials.PrivateKeyOverrideUsername))
                {
                    connection.Ftp.FtpSshUserName = connSafeKey.Credentials.PrivateKeyOverrideUsername;
                }
                if (!string.IsNullOrEmpty(connSafeKey.Credentials.PrivateKeyOverridePassword))
                {
                    connection.Ftp.FtpSshPassword = connSafeKey.Credentials.PrivateKeyOverridePassword;
                }
                // Returning here keeps the personal-key branch from running after a reference has
                // been resolved.
                return;
            }
            // The personal key is created fresh through TemplateManager, and its key fields are
            // copied in the same way, with the same non-empty rule for override credentials.
            if (connection.Ftp.PrivateKeyType == PrivateKeyType.MyPersonalKey)
            {
                Connection myKey = TemplateManager.CreateMyPersonalPrivateKey(false);

                connection.Ftp.PrivateKeyType = myKey.Credentials.PrivateKeyType;
                connection.Ftp.PrivateKeyData = myKey.Credentials.PrivateKeyData;
                connection.Ftp.PrivateKeyFileName = myKey.Credentials.PrivateKeyFileName;
                connection.Ftp.PrivateKeyPassPhrase = myKey.Credentials.PrivateKeyPassPhrase;
                connection.Ftp.PrivateKeyPromptForPassPhrase = myKey.Credentials.PrivateKeyPromptForPassPhrase;
                if (!string.IsNullOrEmpty(myKey.Credentials.PrivateKeyOverrideUsername))
                {
                    connection.Ftp.FtpSshUserName = myKey.Credentials.PrivateKeyOverrideUsername;
                }
                if (!string.IsNullOrEmpty(myKey.Credentials.PrivateKeyOverridePassword))
                {
                    connection.Ftp.FtpSshPassword = myKey.Credentials.PrivateKeyOverridePassword;
                }
            }
        }

        public override void SetHost(Connection connection, string host)
        {
            if (connection == null) return;
            connection.Ftp.Host = host;
        }

        /// <summary>
        /// Returns true for any non-null connection. A non-empty password also clears Anonymous,
        /// while null or empty leaves the flag as it was.
        /// </summary>
        public override bool SetHostPassword(Connection connection, string password)
        {
            if (connection == null) return false;
            connection.Ftp.Password = password;

            if (!string.IsNullOrEmpty(password))
            {
                connection.Ftp.Anonymous = false;
            }

            return true;
        }

        public override void SetHostPort(Connection connection, int port)
        {
            if (connection == null) return;
            connection.Ftp.Port = port;
        }

        /// <summary>
        /// With Anonymous true, SetHostUserName("ops") clears the flag, so GetHostUserName then
        /// returns "ops". SetHostUserName("") stores the empty name but keeps the entry anonymous.
        /// </summary>
        public override void SetHostUserName(Connection connection, string userName)
        {
            if (connection == null) return;
            connection.Ftp.UserName = userName;

            if (!string.IsNullOrEmpty(userName))
            {
                connection.Ftp.Anonymous = false;
            }
        }

        /// <summary>
        /// Writes are ignored for a null connection or for any type other than NativeTftp, matching
        /// GetPrivateKey.
        /// </summary>
        public override void SetPrivateKey(Connection connection, DataPrivateKey dataPrivateKey)
        {
            if (connection == null) return;
            if (connection.ConnectionType != ConnectionType.NativeTftp) return;
            connection.Ftp.SetPrivateKey(dataPrivateKey);
        }
    }
}
