/*
 * Turns a stored FTP connection definition into a configured FtpClient. The constructor copies the
 * FtpConnection settings onto this builder's properties and resolves any private key into inline
 * key text. ProtocolConnection then applies those properties to a new or supplied client. It picks
 * an SSH tunnel, an ordinary proxy or a direct link, then adds the SSL/TLS options. Because the
 * constructor captures the values, later changes to the FtpConnection are not seen unless a new
 * builder is made.
 */
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.DaldevelProtocols.ClientBuilders
{
    public class FtpNativeClientBuilder : BaseClientBuilder
    {
        /// <summary>
        /// The Connection argument is used only to resolve the private key; all other values come
        /// from ftpconnection.
        /// </summary>
        public FtpNativeClientBuilder(FtpConnection ftpconnection, Connection connection)
        {
            Hostname = ftpconnection.Host;
            Port = ftpconnection.Port;
            Username = ftpconnection.UserName;
            Password = ftpconnection.Password;
            StartingLocation = ftpconnection.StartingLocation;
            HomeDirectory = ftpconnection.Directory;
            PromptForPassword = ftpconnection.AlwaysAskForPassword;
            SshHostname = ftpconnection.FtpSshHost;
            SshPort = ftpconnection.FtpSshPort;
            SshUsername = ftpconnection.FtpSshUserName;
            SshPassword = ftpconnection.FtpSshPassword;
            SshKeyPassPhrase = ftpconnection.PrivateKeyPassPhrase;
            PrivateKeyType = ftpconnection.PrivateKeyType;
            Data = ftpconnection.PrivateKeyData;
            PrivateKeyPassPhrase = ftpconnection.PrivateKeyPassPhrase;
            // Reduced to a bool, so every transfer type other than ASCII counts as non-ASCII.
            IsTransferAscii = ftpconnection.TransferType == FtpTransferType.ASCII;
            UseFtpOverSsh = ftpconnection.UseFtpOverSsh;
            PassiveMode = ftpconnection.PassiveMode;
            CommandReplyLogEnabled = ftpconnection.CommandReplyLogEnabled;
            // Narrowed to short to match this builder's VerboseLevel property.
            VerboseLevel = (short)ftpconnection.VerboseLevel;
            SecurityType = ftpconnection.SecurityType;
            TLS = ftpconnection.TLS;
            SSL = ftpconnection.SSL;
            ClearCommandChannel = ftpconnection.ClearCommandChannel;
            SecureTransfers = ftpconnection.SecureTransfers;

            // When a key source is configured, the helper turns it into key text. On success the
            // type becomes PrivateKeyText and the text goes to SshKeyData, which
            // ProtocolConnection hands to the client for the SSH tunnel. If the helper returns
            // null or empty, the original type stays and SshKeyData keeps its earlier value.
            if (ftpconnection.PrivateKeyType != PrivateKeyType.Nothing)
            {
                var keyData = PrivateKeyHelper.GetPrivateKeyData(ftpconnection.PrivateKeyType, ftpconnection.PrivateKeyData, 
                                                                    ftpconnection.PrivateKeyFileName, connection);

                if (!string.IsNullOrEmpty(keyData))
                {
                    PrivateKeyType = PrivateKeyType.PrivateKeyText;
                    SshKeyData = keyData;
                }
                PrivateKeyPassPhrase = ftpconnection.PrivateKeyPassPhrase;
            }

            UseProxy = ftpconnection.UseProxy;
            FtpProxyType = ftpconnection.ProxyType;
            ProxyHost = ftpconnection.ProxyUrl;
            ProxyPort = ftpconnection.ProxyPort;
            ProxyUser = ftpconnection.ProxyUserName;
            ProxyPassword = ftpconnection.ProxyPassword;
            LogToFile = ftpconnection.LogToFile;
        }

        public FtpProxyType FtpProxyType { get; set; }

        public string FileName { get; set; }

        public bool ClearCommandChannel { get; set; }

        public bool CommandReplyLogEnabled { get; set; }

        public string Data { get; set; }

        public bool DoPrompt { get; set; }

        public string HomeDirectory { get; set; }

        public string Hostname { get; set; }

        public bool IsTransferAscii { get; set; }

        public sealed override bool LogToFile { get; set; }

        public bool PassiveMode { get; set; }

        public string Password { get; set; }

        public int Port { get; set; }

        public string PrivateKeyPassPhrase { get; set; }

        public PrivateKeyType PrivateKeyType { get; set; }

        public bool PromptForPassword { get; set; }
        
        public string ProxyHost { get; set; }

        public string ProxyPassword { get; set; }

        public int ProxyPort { get; set; }

        public string ProxyUser { get; set; }

        public bool SecureTransfers { get; set; }

        public FtpSecurityType SecurityType { get; set; }

        public string SshHostname { get; set; }

        public string SshKeyPassPhrase { get; set; }

        public string SshPassword { get; set; }

        public int SshPort { get; set; }

        public string SshUsername { get; set; }

        public bool SSL { get; set; }

        public string StartingLocation { get; set; }

        public bool TLS { get; set; }

        public bool UseFtpOverSsh { get; set; }

        public bool UseProxy { get; set; }

        public string Username { get; set; }

        public short VerboseLevel { get; set; }

        /// <summary>
        /// Creates a fresh FtpClient and delegates all configuration to the overload below.
        /// </summary>
        public override IDaldevelProtocolsClient ProtocolConnection()
        {
            var ftpClient = new FtpClient();
            return ProtocolConnection(ftpClient);
        }

        /// <summary>
        /// Configures the given client in place and returns that same instance, so a caller can
        /// pass in an existing client. The order of steps matters because later branches override
        /// earlier values; for example, passive mode is set here and then forced on for SSH.
        /// </summary>
        public IDaldevelProtocolsClient ProtocolConnection(FtpClient ftpClient)
        {
            ftpClient.TransferBufferSize          = 20000; // Set buffer size to a larger size to avoid transfer slowdown
            ftpClient.IsPassive                   = PassiveMode;
            ftpClient.Host                        = Hostname;
            ftpClient.Port                        = Port;
            ftpClient.User                        = Username;

            // A null or empty password is skipped, so the client's password is left as it was
            // rather than set to an empty secret; the SSH and proxy passwords below follow the
            // same rule.
            if (!string.IsNullOrEmpty(Password))
            {
                var ss = SecretStringUtils.FromString(Password);
                ftpClient.Password = ss;
            }

            ftpClient.VerboseLevel                = VerboseLevel;
            ftpClient.IsCommandReplyLogEnabled    = CommandReplyLogEnabled;

            // SSH tunnelling takes precedence: when UseFtpOverSsh is true, all UseProxy settings
            // are ignored.
            if (UseFtpOverSsh)
            {
                // Forces passive mode whatever PassiveMode says, overriding the value assigned
                // earlier.
                ftpClient.IsPassive               = true;
                ftpClient.ProxyType               = ProxyType.SSH;
                ftpClient.ProxyHost               = SshHostname;
                // A port of 0 means unset and falls back to 22; for example, SshPort 0 gives 22,
                // while 2222 stays 2222.
                ftpClient.ProxyPort               = SshPort == 0 ? 22 : SshPort;
                ftpClient.ProxyUser               = SshUsername;

                if (!string.IsNullOrEmpty(SshPassword))
                {
                    var ss = SecretStringUtils.FromString(SshPassword);
                    ftpClient.ProxyPassword = ss;
                }

                // May be null when the constructor resolved no key text.
                ftpClient.SshKeyData              = SshKeyData;

                if (!string.IsNullOrEmpty(SshKeyPassPhrase))
                {
                    var ss = SecretStringUtils.FromString(SshKeyPassPhrase);
                    ftpClient.SshKeyPassword = ss;
                }
            }
            else if (UseProxy)
            {
                // Host, port and user are copied first. The port default is applied below, once
                // the proxy type is known, because each type has its own default.
                ftpClient.ProxyHost = ProxyHost;
                ftpClient.ProxyPort = ProxyPort;
                ftpClient.ProxyUser = ProxyUser;

                if (!string.IsNullOrEmpty(ProxyPassword))
                {
                    var ss = SecretStringUtils.FromString(ProxyPassword);
                    ftpClient.ProxyPassword = ss;
                }

                // A proxy port of 0 becomes 80 for HTTP and 1080 for each SOCKS variant. Any other
                // FtpProxyType leaves the client's ProxyType as it was, though host, port and user
                // were still assigned.
                if (FtpProxyType == FtpProxyType.HTTP)
                {
                    ftpClient.ProxyType = ProxyType.HTTP;
                    ftpClient.ProxyPort = ftpClient.ProxyPort == 0 ? 80 : ftpClient.ProxyPort;
                }
                else if (FtpProxyType == FtpProxyType.SOCKS4)
                {
                    ftpClient.ProxyType = ProxyType.SOCKS4;
                    ftpClient.ProxyPort = ftpClient.ProxyPort == 0 ? 1080 : ftpClient.ProxyPort;
                }
                else if (FtpProxyType == FtpProxyType.SOCKS4A)
                {
                    ftpClient.ProxyType = ProxyType.SOCKS4A;
                    ftpClient.ProxyPort = ftpClient.ProxyPort == 0 ? 1080 : ftpClient.ProxyPort;
                }
                else if (FtpProxyType == FtpProxyType.SOCKS5)
                {
                    ftpClient.ProxyType = ProxyType.SOCKS5;
                    ftpClient.ProxyPort = ftpClient.ProxyPort == 0 ? 1080 : ftpClient.ProxyPort;
                }
            }

            // The SSL/TLS flags are applied only when a security type is chosen; with None, the
            // client keeps whatever values it already had.
            if (SecurityType != FtpSecurityType.None)
            {
                ftpClient.IsSslEnabled            = SSL;
                ftpClient.IsTlsEnabled            = TLS;
                ftpClient.IsControlChannelClear   = ClearCommandChannel;
                ftpClient.IsDataChannelSecure     = SecureTransfers;

                // Only ExplicitTLS and ImplicitTLS map to a Security mode; any other non-None
                // value sets the flags above without changing Security.
                if (SecurityType == FtpSecurityType.ExplicitTLS)
                    ftpClient.Security            = FtpClient.SecurityType.Explicit;
                else if (SecurityType == FtpSecurityType.ImplicitTLS)
                    ftpClient.Security            = FtpClient.SecurityType.Implicit;
            }

            return ftpClient;
        }
    }
}
