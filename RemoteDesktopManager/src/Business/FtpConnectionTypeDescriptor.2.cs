/*
 * Describes the FTP connection type. It maps the generic host, port, user name, password and
 * private-key accessors onto the connection's Ftp settings, and it declares the four sub-modes
 * that the rest of the class switches on. Index 0 launches an outside application, and opened
 * sessions are found by the FileZilla and WinSCP process names. Indices 1 to 3 are the built-in
 * FTP, SFTP and SCP clients, which run embedded. Sub-template descriptors stamp a sub-mode and an
 * FtpApplication onto a connection, and the port accessors read that sub-mode to choose between
 * Port and ScpPort. PreparePrivateKey copies key material and override credentials from a linked,
 * searched or personal-vault source into the connection.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.Diagnostics;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>Represents the FTP connection type descriptor.</summary>
    public class FtpConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        #region Members

        /// <summary>The explorer application file name.</summary>
        public const string EXPLORER_APPLICATION_FILE_NAME = "Explorer.exe";

        /// <summary>The explorer application name.</summary>
        public const string EXPLORER_APPLICATION_NAME = null;

        /// <summary>The FileZilla application file name.</summary>
        public const string FILEZILLA_APPLICATION_FILE_NAME = "filezilla.exe";

        /// <summary>The FileZilla application name.</summary>
        public const string FILEZILLA_APPLICATION_NAME = "Filezilla";

        /// <summary>The FileZilla process name.</summary>
        public const string FILEZILLA_PROCESS_NAME = "filezilla";

        /// <summary>The application sub-mode index.</summary>
        public const int SubModeApplicationIndex = 0;

        /// <summary>The native in-house FTP sub-mode index.</summary>
        public const int SubModeNativeFTPIndex = 1;

        /// <summary>The native in-house SCP sub-mode index.</summary>
        public const int SubModeNativeSCPIndex = 3;

        /// <summary>The native in-house SFTP sub-mode index.</summary>
        public const int SubModeNativeSFTPIndex = 2;

        /// <summary>The WinSCP application file name.</summary>
        public const string WINSCP_APPLICATION_FILE_NAME = "WinSCP.exe";

        /// <summary>The WinSCP application name.</summary>
        public const string WINSCP_APPLICATION_NAME = "WinSCP";

        /// <summary>The WinSCP process name.</summary>
        public const string WINSCP_PROCESS_NAME = "WinSCP";

        #endregion

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="FtpConnectionTypeDescriptor"/> class.</summary>
        public FtpConnectionTypeDescriptor() : base(BusinessResources.ConnectionType_Ftp, ConnectionType.Ftp, SvgNames.Ftp)
        {

            ConnectionCategory = ConnectionCategory.NetApp;

            // These flags describe the type as a whole; SupportEmbeddedInSubMode and
            // SupportExternalInSubMode narrow embedded and external launching down to individual
            // sub-modes.
            SupportEmbedded = true;
            SupportConnectionOverrides = true;
            SupportBuiltIn = true;
            SupportPrivateKey = true;
            // The value of HostTypeManager.IsRepositorySupported is read once, when the descriptor
            // is constructed, and stored in this instance.
            SupportHostRepository = HostTypeManager.IsRepositorySupported;

            RegisterInstallationPaths();
        }

        #endregion

        #region Properties

        /// <summary>Gets the connection type keywords.</summary>
        /// <value>The keywords.</value>
        public override string[] Keywords
        {
            get
            {
                // A new array is built on every read, so a caller that changes the returned array
                // does not affect later reads.
                return new [] { "FILEZILLA", "WINSCP", "SMARTFTP", "FTPS", "SFTP", "SCP" };
            }
        }

        /// <summary>Gets the connection sub-template descriptors.</summary>
        /// <value>The sub-template descriptors.</value>
        public override ConnectionSubTemplateDescriptor[] SubTemplateDescriptors
        {
            get
            {
                // FileZilla and WinSCP both use sub-mode 0, so the only thing that tells them
                // apart is the FtpApplication value that Apply writes to
                // connection.Ftp.Application.
                var d1 = new ConnectionFtpSubTemplateDescriptor("FileZilla", FILEZILLA_APPLICATION_NAME, FtpApplication.FileZilla, SubModeApplicationIndex, false);
                var d2 = new ConnectionFtpSubTemplateDescriptor("WinSCP", WINSCP_APPLICATION_NAME, FtpApplication.WinSCP, SubModeApplicationIndex, false);
                // Each of the three built-in entries passes true as its last argument, which the
                // nested class forwards to the base as isDeprecated. Each one uses
                // FtpApplication.Internal and its own sub-mode index: 1, 2 or 3.
                var d3 = new ConnectionFtpSubTemplateDescriptor("Native FTP", "FTP (Rebex)", FtpApplication.Internal, SubModeNativeFTPIndex, true);
                var d4 = new ConnectionFtpSubTemplateDescriptor("Native SFTP", "SFTP (Rebex)", FtpApplication.Internal, SubModeNativeSFTPIndex, true);
                var d5 = new ConnectionFtpSubTemplateDescriptor("Native SCP", "SCP (Rebex)", FtpApplication.Internal, SubModeNativeSCPIndex, true);

                // Fresh descriptor instances are created on every read, so no Apply call shares
                // state with another.
                return new [] { d1, d2, d3, d4, d5 };
            }
        }
        #endregion

        #region Methods

        /// <summary>Gets the host property.</summary>
        /// <param name="connection">The connection.</param>
        /// <returns>The host property.</returns>
        public override string GetHost(Connection connection)
        {
            // The host comes from the Ftp settings whatever the sub-mode, so the application
            // clients and the built-in clients all share this one field.
            return connection.Ftp.Host;
        }

        /// <summary>Gets the host password.</summary>
        /// <param name="connection">The connection.</param>
        /// <param name="resolving">The resolving mode to be used.</param>
        /// <returns>The host password.</returns>
        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.User)
        {
            // Anonymous mode hides the password: an anonymous connection yields null here even
            // when Ftp.Password still holds a stored value.
            if ((connection == null) || connection.Ftp.Anonymous)
            {
                return null;
            }

            return connection.Ftp.Password;
        }


        /// <summary>Gets the host port.</summary>
        /// <param name="connection">The connection.</param>
        /// <returns>The host port.</returns>
        public override int GetHostPort(Connection connection)
        {
            if (connection == null)
            {
                // -1 signals that there is no connection. SetHostPort ignores negative ports, so
                // this value cannot be written back through it.
                return -1;
            }
            // Example: SubMode 3 (built-in SCP) returns Ftp.ScpPort, while SubMode 0, 1 or 2
            // returns Ftp.Port. SetHostPort uses the same split, so a port written through it is
            // read back from the same field.
            if (connection.SubMode != SubModeNativeSCPIndex)
            {
                return connection.Ftp.Port;
            }
            return connection.Ftp.ScpPort;
        }

        /// <summary>Gets the host user name.</summary>
        /// <param name="connection">The connection.</param>
        /// <returns>The host user name.</returns>
        public override string GetHostUserName(Connection connection)
        {
            // This mirrors GetHostPassword: in anonymous mode the stored user name is reported as
            // null.
            if ((connection == null) || connection.Ftp.Anonymous)
            {
                return null;
            }

            return connection.Ftp.UserName;
        }

        /// <summary>Gets the connections opened.</summary>
        /// <returns>The connections opened.</returns>
        public override OpenedConnection[] GetOpenedConnections(Process[] processesCached = null)
        {
            // Only the FileZilla and WinSCP process names are searched. processesCached is
            // forwarded unchanged to the base helper, together with factories for the small and
            // large default images.
            return GetOpenedConnectionsFromProcess(new [] { FILEZILLA_PROCESS_NAME, WINSCP_PROCESS_NAME }, processesCached,
                (t, s) => ImageManager.GetDefaultSmallImage(t, s),
                (t, s) => ImageManager.GetDefaultLargeImage(t, s));
        }

        /// <summary>Gets the parameter.</summary>
        /// <param name="connection">The connection.</param>
        /// <returns>The parameter.</returns>
		public override string GetParameter(Connection connection)
        {
            // A named session is preferred over the raw host. Example: SessionName "prod" gives
            // "prod"; a null or empty SessionName falls back to Ftp.Host.
            return !string.IsNullOrEmpty(connection.Ftp.SessionName) ? connection.Ftp.SessionName : connection.Ftp.Host;
        }

        /// <summary>Gets the private key of the specified connection.</summary>
        /// <param name="connection">The connection.</param>
        /// <returns>The private key of the specified connection.</returns>
        public override DataPrivateKey GetPrivateKey(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }
            // A connection of any other type gets null rather than a key built from its Ftp
            // settings; SetPrivateKey applies the same type check.
            if (connection.ConnectionType != ConnectionType.Ftp)
            {
                return null;
            }
            return connection.Ftp.ToPrivateKey();
        }

        /// <summary>Gets the connection sub-modes supported.</summary>
        /// <value>The connection sub-modes.</value>
        public override string[] GetSubModes()
        {
            // The array positions match the sub-mode index constants: 0 Application, 1 FTP, 2
            // SFTP, 3 SCP. Reordering this list would misalign the labels with stored SubMode
            // values.
            return new [] { "Application", "Built-in FTP", "Built-in SFTP", "Built-in SCP" };
        }

        /// <summary>Fill the connection with the private key</summary>
        /// <param name="connection">The connection.</param>
        public override void PreparePrivateKey(Connection connection)
        {
            if (connection == null)
            {
                return;
            }
            Connection privateKeyConnection = null;

            // Only the linked-connection, credential and search key types look up a source
            // connection. Every other key type, including PrivateKeyPersonalVault, leaves
            // privateKeyConnection null and falls through to the personal-vault check below.
            switch (connection.Ftp.PrivateKeyType)
            {
                case PrivateKeyType.PrivateKeyConnection:
                case PrivateKeyType.IdentityFromCredential:
                    // Linked-connection and credential identities are both resolved from the
                    // stored PrivateKeyConnectionID in the current data source.
                    privateKeyConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(connection.PrivateKeyConnectionID);
                    break;
                case PrivateKeyType.IdentityFromSearch:
                    // The entry found in the user vault by the search string is used directly as
                    // the source connection.
                    privateKeyConnection = PrivateKeyManager.FindPrivateKeyInUserVault(connection.PrivateKeySearchString);
                    break;
            }

            // Once a source is found this branch always returns. The personal-vault block below
            // therefore runs only when no source resolved, including when the ID or the search
            // matched nothing.
            if (privateKeyConnection != null)
            {
                var engine = EngineCurrencyManager.EngineOrDefault(privateKeyConnection);

                // Sensitive values are resolved through the engine that owns the source
                // connection, and only when that data source requires it. This happens before the
                // copy and override steps read them.
                if (engine.DataSource.MustResolveSensitiveProperties)
                {
                    engine.DataSource.ResolvePasswords(privateKeyConnection);
                }

                // An external credential supplies only a user name and a password; this branch
                // copies no key fields into the connection.
                if (PrivateKeyManager.IsExternalCredential(privateKeyConnection))
                {
                    // Hierarchical overrides are applied to the result of Copy rather than to the
                    // object the lookup returned. Credential resolution then reads that overridden
                    // copy.
                    privateKeyConnection = privateKeyConnection.Copy(null);
                    ConnectionOverrideManager.ApplyOverride(privateKeyConnection, OverrideMode.Hierarchical);
                    var cr = CredentialTypeManager.ResolveCredentials(privateKeyConnection, connection, CredentialRepositoryDestination.Undefined, CredentialResolveMode.User, true, null, null, null);
                    if (cr == null)
                    {
                        // If resolution returns nothing, the method ends and the connection is
                        // left unchanged.
                        return;
                    }
                    // Sub-mode 1 (built-in FTP) stores the identity in FtpSshUserName and
                    // FtpSshPassword, while sub-modes 0, 2 and 3 use the generic HostUserName and
                    // HostPassword. An empty value never overwrites what the connection already
                    // holds.
                    if (connection.SubMode != SubModeNativeFTPIndex)
                    {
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
                        if (!string.IsNullOrEmpty(cr.UserName))
                        {
                            connection.Ftp.FtpSshUserName = cr.UserName;
                        }
                        if (!string.IsNullOrEmpty(cr.Password))
                        {
                            connection.Ftp.FtpSshPassword = cr.Password;
                        }
                    }
                }
                else
                {
                    privateKeyConnection = privateKeyConnection.Copy(null);
                    ConnectionOverrideManager.ApplyOverride(privateKeyConnection, OverrideMode.Hierarchical);
                    // A non-external source supplies the key itself. Its type, data, file name,
                    // pass phrase and prompt flag replace the connection's key settings, so the
                    // linked or search type is replaced by the source's actual key type.
                    connection.Ftp.PrivateKeyType = privateKeyConnection.Credentials.PrivateKeyType;
                    connection.Ftp.PrivateKeyData = privateKeyConnection.Credentials.PrivateKeyData;
                    connection.Ftp.PrivateKeyFileName = privateKeyConnection.Credentials.PrivateKeyFileName;
                    connection.Ftp.PrivateKeyPassPhrase = privateKeyConnection.Credentials.PrivateKeyPassPhrase;
                    connection.Ftp.PrivateKeyPromptForPassPhrase = privateKeyConnection.Credentials.PrivateKeyPromptForPassPhrase;
                    // The same sub-mode split as in the external branch applies to the optional
                    // override user name and password, and empty values are skipped.
                    if (connection.SubMode != SubModeNativeFTPIndex)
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

                return;
            }

            // A personal-vault key is built by TemplateManager instead of being looked up. Unlike
            // the branches above, the override user name and password always go to HostUserName
            // and HostPassword here, whatever the sub-mode.
            if (connection.Ftp.PrivateKeyType == PrivateKeyType.PrivateKeyPersonalVault)
            {
                var currentConnection = TemplateManager.CreateMyPersonalPrivateKey(false);

                connection.Ftp.PrivateKeyType = currentConnection.Credentials.PrivateKeyType;
                connection.Ftp.PrivateKeyData = currentConnection.Credentials.PrivateKeyData;
                connection.Ftp.PrivateKeyFileName = currentConnection.Credentials.PrivateKeyFileName;
                connection.Ftp.PrivateKeyPassPhrase = currentConnection.Credentials.PrivateKeyPassPhrase;
                connection.Ftp.PrivateKeyPromptForPassPhrase = currentConnection.Credentials.PrivateKeyPromptForPassPhrase;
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

        /// <summary>Sets the host property.</summary>
        /// <param name="connection">The connection.</param>
        /// <param name="host">The host name.</param>
        public override void SetHost(Connection connection, string host)
        {
            if (connection == null)
            {
                // The setters return without doing anything when the connection is null, rather
                // than throwing.
                return;
            }

            connection.Ftp.Host = host;
        }
        /// <summary>Sets the host password.</summary>
        /// <param name="connection">The connection.</param>
        /// <param name="password">The password.</param>
        public override bool SetHostPassword(Connection connection, string password)
        {
            if (connection == null)
            {
                return false;
            }

            connection.Ftp.Password = password;

            // Only a non-empty password turns anonymous mode off. A null or empty password leaves
            // the flag as it was, so clearing the password does not make the connection anonymous.
            if (!string.IsNullOrEmpty(password))
            {
                connection.Ftp.Anonymous = false;
            }

            // true means the value was stored; only a null connection yields false.
            return true;
        }
 
        /// <summary>Sets the host port.</summary>
        /// <param name="connection">The connection.</param>
        /// <param name="port">The port.</param>
        public override void SetHostPort(Connection connection, int port)
        {
            if (connection == null)
            {
                return;
            }

            // Negative ports are ignored, so the -1 that GetHostPort returns for no connection
            // cannot be stored. A port of 0 is accepted.
            if (port < 0)
            {
                return;
            }

            // Only the built-in SCP sub-mode writes ScpPort. Every other sub-mode writes Port.
            if (connection.SubMode != SubModeNativeSCPIndex)
            {
                connection.Ftp.Port = port;
            }
            else
            {
                connection.Ftp.ScpPort = port;
            }
        }

        /// <summary>Sets the host user name.</summary>
        /// <param name="connection">The connection.</param>
        /// <param name="userName">The host user name.</param>
        public override void SetHostUserName(Connection connection, string userName)
        {
            if (connection == null)
            {
                return;
            }

            connection.Ftp.UserName = userName;

            // As with the password, a non-empty user name switches anonymous mode off, and an
            // empty one leaves the flag unchanged.
            if (!string.IsNullOrEmpty(userName))
            {
                connection.Ftp.Anonymous = false;
            }
        }

        /// <summary>Sets the private key of the specified connection.</summary>
        /// <param name="connection">The connection.</param>
        /// <param name="dataPrivateKey">The private key.</param>
        public override void SetPrivateKey(Connection connection, DataPrivateKey dataPrivateKey)
        {
            if (connection == null)
            {
                return;
            }

            // Key changes are ignored unless the connection's type is Ftp, which matches the check
            // in GetPrivateKey.
            if (connection.ConnectionType != ConnectionType.Ftp)
            {
                return;
            }
            connection.Ftp.SetPrivateKey(dataPrivateKey);
        }


        /// <summary>Determines whether the embedded session is supported in the specified connection sub-mode.</summary>
        /// <param name="subMode">The sub-mode.</param>
        /// <returns>Returns <c>true</c> if the embedded session is supported in the specified connection sub-mode; otherwise, <c>false</c>.</returns>
        public override bool SupportEmbeddedInSubMode(int subMode)
        {
            // Only the built-in sub-modes 1 to 3 run embedded; sub-mode 0 and any unknown index
            // return false.
            switch (subMode)
            {
                case SubModeNativeFTPIndex:
                case SubModeNativeSFTPIndex:
                case SubModeNativeSCPIndex:
                    return true;
            }

            return false;
        }

        /// <summary>Determines whether the external session is supported in the specified connection sub-mode.</summary>
        /// <param name="subMode">The sub-mode.</param>
        /// <returns>Returns <c>true</c> if the external session is supported in the specified connection sub-mode; otherwise, <c>false</c>.</returns>
        public override bool SupportExternalInSubMode(int subMode)
        {
            // This is the reverse of the embedded check: only sub-mode 0 launches externally, so
            // each of the four known sub-modes is either embedded or external, never both. Unknown
            // indices are neither.
            switch (subMode)
            {
                case SubModeApplicationIndex:
                    return true;
            }

            return false;
        }

        private void RegisterInstallationPaths()
        {
        }

        #endregion

        /// <summary>
        /// This sub-template records a sub-mode index and an FtpApplication, and writes both onto
        /// the connection when it is applied.
        /// </summary>
        private sealed class ConnectionFtpSubTemplateDescriptor : ConnectionSubTemplateDescriptor
        {
            private FtpApplication Application { get; set; }
            private int SubModeIndex { get; set; }

            public ConnectionFtpSubTemplateDescriptor(string subTemplateId, string name, FtpApplication application, int subMode, bool isDeprecated) : base(subTemplateId, name, isDeprecated)
            {
                Application = application;
                SubModeIndex = subMode;
            }

            public override void Apply(Connection connection)
            {
                // The base Apply runs first, so the two assignments after it override any value it
                // writes to the same fields.
                base.Apply(connection);

                connection.SubMode = SubModeIndex;
                connection.Ftp.Application = Application;
            }
        }
    }
}
