/*
 * Implements the FTP connection type by mapping the generic host, port, credential and private-key
 * operations onto the connection's Ftp settings. Connection.SubMode picks which fields are read or
 * written. The sub-mode indices declared here link GetSubModes, each sub-template's Apply, the
 * port getter and setter, and the embedded/external checks, so all of them must keep the same
 * order. PreparePrivateKey is the one step that draws on other connections. It finds a linked key
 * connection or the personal key, resolves its secrets, and copies key material and override
 * credentials into this connection. Open sessions are found by matching the external clients'
 * process names.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Diagnostics;
using System.IO;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class FtpConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public const string EXPLORER_APPLICATION_FILE_NAME = "Explorer.exe";
        public const string EXPLORER_APPLICATION_NAME = null;
        public const string FILEZILLA_APPLICATION_NAME = "Filezilla";
        public const string FILEZILLA_APPLICATION_FILE_NAME = "filezilla.exe";
        /// <summary>
        /// GetOpenedConnections matches running processes against these process names. They are the
        /// executable file names above without the ".exe" extension.
        /// </summary>
        public const string FILEZILLA_PROCESS_NAME = "filezilla";
        public const string WINSCP_APPLICATION_NAME = "WinSCP";
        public const string WINSCP_APPLICATION_FILE_NAME = "WinSCP.exe";
        public const string WINSCP_PROCESS_NAME = "WinSCP";

        /// <summary>
        /// These are the indices stored in Connection.SubMode. Their order matches the labels from
        /// GetSubModes (0 = "Application", 1 = "Built-in FTP", 3 = "Built-in SCP"), so changing a
        /// value or reordering the labels puts the two out of step.
        /// </summary>
        public const int SubModeApplicationIndex = 0;
        public const int SubModeNativeFTPIndex = 1;
        public const int SubModeNativeSFTPIndex = 2;
        public const int SubModeNativeSCPIndex = 3;

        public FtpConnectionTypeDescriptor()
            : base(BusinessResources.ConnectionType_Ftp, ConnectionType.FTP, SvgNames.Ftp)
        {
            ConnectionCategory = ConnectionCategory.File;
            SupportEmbedded = true;
            SupportConnectionOverrides = true;
            SupportBuiltIn = true;
            SupportPrivateKey = true;
            SupportHostRepository = HostTypeManager.IsRepositorySupported;
            RegisterInstallationPaths();
        }

        /// <summary>
        /// Sub-template that applies the base template settings and then sets a fixed sub-mode
        /// index and client application on the connection.
        /// </summary>
        private sealed class ConnectionFtpSubTemplateDescriptor : ConnectionSubTemplateDescriptor
        {
            public ConnectionFtpSubTemplateDescriptor(string subTemplateId, string name, FtpApplication application, int subMode, bool isDeprecated)
                : base(subTemplateId, name, isDeprecated)
            {
                this.Application = application;
                this.SubModeIndex = subMode;
            }

            private FtpApplication Application { get; set; }
            private int SubModeIndex { get; set; }

            public override void Apply(Connection connection)
            {
                // The base Apply runs first, so the two assignments below override anything it
                // sets on SubMode or Ftp.Application.
                base.Apply(connection);

                connection.SubMode = SubModeIndex;
                connection.Ftp.Application = Application;
            }
        }

        public override string[] Keywords { get { return new[] { "FILEZILLA", "WINSCP", "SMARTFTP", "FTPS", "SFTP", "SCP" }; } }

        /// <summary>
        /// Builds five new sub-templates on every read. Two external clients share sub-mode 0, and
        /// three native entries each use one protocol index from 1 to 3. All three native entries
        /// are passed isDeprecated = true.
        /// </summary>
        public override ConnectionSubTemplateDescriptor[] SubTemplateDescriptors
        {
            get
            {
                var filezillaSubTemplate = new ConnectionFtpSubTemplateDescriptor("FileZilla", FILEZILLA_APPLICATION_NAME, FtpApplication.FileZilla, FtpConnectionTypeDescriptor.SubModeApplicationIndex, false);
                var winscpSubTemplate = new ConnectionFtpSubTemplateDescriptor("WinSCP", WINSCP_APPLICATION_NAME, FtpApplication.WinSCP, FtpConnectionTypeDescriptor.SubModeApplicationIndex, false);
                var nativeFTPSubTemplate = new ConnectionFtpSubTemplateDescriptor("Native FTP", "FTP (Rebex)", FtpApplication.Native, FtpConnectionTypeDescriptor.SubModeNativeFTPIndex, true);
                var nativeSFTPSubTemplate = new ConnectionFtpSubTemplateDescriptor("Native SFTP", "SFTP (Rebex)", FtpApplication.Native, FtpConnectionTypeDescriptor.SubModeNativeSFTPIndex, true);
                var nativeSCPSubTemplate = new ConnectionFtpSubTemplateDescriptor("Native SCP", "SCP (Rebex)", FtpApplication.Native, FtpConnectionTypeDescriptor.SubModeNativeSCPIndex, true);

                return new ConnectionSubTemplateDescriptor[] { filezillaSubTemplate, winscpSubTemplate, nativeFTPSubTemplate, nativeSFTPSubTemplate, nativeSCPSubTemplate };
            }
        }

        public override string GetHost(Connection connection)
        {
            return connection.Ftp.Host;
        }

        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.Default)
        {
            // Anonymous login hides stored credentials: null is returned even when Ftp.Password
            // holds a value. GetHostUserName behaves the same way.
            if (connection == null || connection.Ftp.Anonymous)
            {
                return null;
            }

            return connection.Ftp.Password;
        }

        public override int GetHostPort(Connection connection)
        {
            // A null connection gives -1. For example, SubMode 3 reads Ftp.ScpPort, while SubMode
            // 0, 1 or 2 reads Ftp.Port, which mirrors SetHostPort.
            if (connection == null)
            {
                return -1;
            }

            if (connection.SubMode == SubModeNativeSCPIndex)
            {
                return connection.Ftp.ScpPort;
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

        public override OpenedConnection[] GetOpenedConnections(Process[] processesCached = null)
        {
            // Looks for running processes of both external clients and passes processesCached
            // straight through. Each result gets the default small and large images for its type.
            return GetOpenedConnectionsFromProcess(new[] { FILEZILLA_PROCESS_NAME, WINSCP_PROCESS_NAME }, processesCached, (t, s) => ImageManager.GetDefaultSmallImage(t, s), (t, s) => ImageManager.GetDefaultLargeImage(t, s));
        }

        public override string GetParameter(Connection connection)
        {
            // A non-empty session name wins over the host. For example, SessionName "site" with
            // Host "ftp.local" yields "site", and an empty SessionName yields "ftp.local".
            if (!string.IsNullOrEmpty(connection.Ftp.SessionName))
            {
                return connection.Ftp.SessionName;
            }
            return connection.Ftp.Host;
        }

        public override DataPrivateKey GetPrivateKey(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            // Only FTP connections yield a key; any other type gets null, the same guard that
            // SetPrivateKey uses.
            if (connection.ConnectionType != ConnectionType.FTP)
            {
                return null;
            }

            return connection.Ftp.ToPrivateKey();
        }

        public override string[] GetSubModes()
        {
            return new string[] { "Application", "Built-in FTP", "Built-in SFTP", "Built-in SCP" };
        }

        /// <summary>
        /// Replaces an indirect private-key reference with real key material before connecting. A
        /// key connection is looked up by ID or by vault search. If one is found, its secrets are
        /// resolved, and then either its external credentials are fetched or its key fields and
        /// override credentials are copied in. If nothing is found and the type is
        /// MyPersonalPrivateKey, the personal key is used instead. Any other outcome leaves the
        /// connection unchanged.
        /// </summary>
        public override void PreparePrivateKey(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            // Will contains the private key that we need to get information from.
            Connection privateKeyConnection = null;

            switch (connection.Ftp.PrivateKeyType)
            {
                case PrivateKeyType.PrivateKeyConnection:
                case PrivateKeyType.MyVaultPrivateKeyConnection:
                    privateKeyConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(connection.PrivateKeyConnectionID);
                    break;

                case PrivateKeyType.PrivateKeyFromVault:
                    privateKeyConnection = PrivateKeyManager.FindPrivateKeyInUserVault(connection.PrivateKeySearchString);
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
                    // The ForGetPasswords override is applied to a copy, so the connection object
                    // returned by the lookup keeps its own values.
                    privateKeyConnection = privateKeyConnection.Copy();
                    ConnectionOverrideManager.ApplyOverride(privateKeyConnection, OverrideMode.ForGetPasswords, true);
                    CredentialResolver resolver = CredentialTypeManager.ResolveCredentials(privateKeyConnection, connection, CredentialRepositoryDestination.Connection, CredentialResolveMode.Safe, true, null);

                    // When credentials cannot be resolved, the method returns without changing the
                    // connection.
                    if (resolver == null)
                    {
                        return;
                    }

                    // Outside native FTP, the resolved pair becomes the host credentials; in
                    // native FTP it goes to the separate FtpSsh fields instead. Only non-empty
                    // values overwrite, so an empty resolver field keeps the current value.
                    if (connection.SubMode != FtpConnectionTypeDescriptor.SubModeNativeFTPIndex)
                    {
                        if (!String.IsNullOrEmpty(resolver.UserName))
                        {
                            connection.HostUserName = resolver.UserName;
                        }

                        if (!String.IsNullOrEmpty(resolver.Password))
                        {
                            connection.HostPassword = resolver.Password;
                        }
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(resolver.UserName))
                        {
                            connection.Ftp.FtpSshUserName = resolver.UserName;
                        }
                        if (!String.IsNullOrEmpty(resolver.Password))
                        {
                            connection.Ftp.FtpSshPassword = resolver.Password;
                        }
                    }
                    // This path supplies only a user name and password; the key fields below are
                    // not copied.
                    return;
                }

                privateKeyConnection = privateKeyConnection.Copy();
                ConnectionOverrideManager.ApplyOverride(privateKeyConnection, OverrideMode.ForGetPasswords, true);

                // Copying PrivateKeyType replaces the reference type (such as
                // PrivateKeyConnection) with the type stored on the key connection. The key's
                // data, file name and passphrase settings are copied along with it.
                connection.Ftp.PrivateKeyType = privateKeyConnection.Credentials.PrivateKeyType;
                connection.Ftp.PrivateKeyData = privateKeyConnection.Credentials.PrivateKeyData;
                connection.Ftp.PrivateKeyFileName = privateKeyConnection.Credentials.PrivateKeyFileName;
                connection.Ftp.PrivateKeyPassPhrase = privateKeyConnection.Credentials.PrivateKeyPassPhrase;
                connection.Ftp.PrivateKeyPromptForPassPhrase = privateKeyConnection.Credentials.PrivateKeyPromptForPassPhrase;
                // Override user name and password follow the same sub-mode split as the
                // external-credential path, again only when they are non-empty.
                if (connection.SubMode != FtpConnectionTypeDescriptor.SubModeNativeFTPIndex)
                {
                    if (!string.IsNullOrEmpty(privateKeyConnection.Credentials.PrivateKeyOverrideUsername))
                    {
                        connection.HostUserName = privateKeyConnection.Credentials.PrivateKeyOverrideUsername;
                    }

                    if (!string.IsNullOrEmpty(privateKeyConnection.Credentials.PrivateKeyOverridePassword))
                    {
                        connection.HostPassword = privateKeyConnection.Credentials.PrivateKeyOverridePassword;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(privateKeyConnection.Credentials.PrivateKeyOverrideUsername))
                    {
                        connection.Ftp.FtpSshUserName = privateKeyConnection.Credentials.PrivateKeyOverrideUsername;
                    }

                    if (!string.IsNullOrEmpty(privateKeyConnection.Credentials.PrivateKeyOverridePassword))
                    {
                        connection.Ftp.FtpSshPassword = privateKeyConnection.Credentials.PrivateKeyOverridePassword;
                    }
                }
            }
            else if (connection.Ftp.PrivateKeyType == PrivateKeyType.MyPersonalPrivateKey)
            {
                // Use My Personal private key
                var privateKeyConnectionPersonal = TemplateManager.CreateMyPersonalPrivateKey();

                // The personal key is copied like a linked key, without the resolve, copy and
                // override steps. Its override credentials always go to the host fields, whatever
                // the sub-mode.
                connection.Ftp.PrivateKeyType = privateKeyConnectionPersonal.Credentials.PrivateKeyType;
                connection.Ftp.PrivateKeyData = privateKeyConnectionPersonal.Credentials.PrivateKeyData;
                connection.Ftp.PrivateKeyFileName = privateKeyConnectionPersonal.Credentials.PrivateKeyFileName;
                connection.Ftp.PrivateKeyPassPhrase = privateKeyConnectionPersonal.Credentials.PrivateKeyPassPhrase;
                connection.Ftp.PrivateKeyPromptForPassPhrase = privateKeyConnectionPersonal.Credentials.PrivateKeyPromptForPassPhrase;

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

            connection.Ftp.Host = host;
        }

        public override bool SetHostPassword(Connection connection, string password)
        {
            if (connection == null)
            {
                return false;
            }

            connection.Ftp.Password = password;
            // Returns true for any non-null connection. A non-empty password turns Anonymous off.
            // A null or empty password leaves Anonymous as it was, so clearing the password does
            // not switch anonymous login back on.
            if (!String.IsNullOrEmpty(password))
            {
                connection.Ftp.Anonymous = false;
            }
            return true;
        }

        public override void SetHostPort(Connection connection, int port)
        {
            if (connection == null)
            {
                return;
            }

            if (port < 0)
            {
                return;
            }

            // SCP writes ScpPort, and every other sub-mode writes Ftp.Port. A negative port is
            // ignored.
            if (connection.SubMode == SubModeNativeSCPIndex)
            {
                connection.Ftp.ScpPort = port;
            }
            else
            {
                connection.Ftp.Port = port;
            }
        }

        public override void SetHostUserName(Connection connection, string userName)
        {
            if (connection == null)
            {
                return;
            }

            connection.Ftp.UserName = userName;
            // As with the password, a non-empty user name takes the connection out of anonymous
            // mode, and an empty one keeps the current Anonymous setting.
            if (!String.IsNullOrEmpty(userName))
            {
                connection.Ftp.Anonymous = false;
            }
        }

        public override void SetPrivateKey(Connection connection, DataPrivateKey dataPrivateKey)
        {
            if (connection == null)
            {
                return;
            }

            if (connection.ConnectionType != ConnectionType.FTP)
            {
                return;
            }

            connection.Ftp.SetPrivateKey(dataPrivateKey);
        }

        public override bool SupportEmbeddedInSubMode(int subMode)
        {
            // Sub-modes 1–3 run embedded, and only sub-mode 0 runs the external client. For
            // indices 0–3 the two checks are exact opposites; any other value passes neither.
            return subMode == FtpConnectionTypeDescriptor.SubModeNativeFTPIndex ||
                   subMode == FtpConnectionTypeDescriptor.SubModeNativeSFTPIndex ||
                   subMode == FtpConnectionTypeDescriptor.SubModeNativeSCPIndex;
        }

        public override bool SupportExternalInSubMode(int subMode)
        {
            return subMode == FtpConnectionTypeDescriptor.SubModeApplicationIndex;
        }

        private void RegisterInstallationPaths()
        {
        }

    }
}
