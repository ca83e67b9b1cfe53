/*
 * Turns a stored SFTP connection's settings into a configured SftpClient. The constructors copy
 * the connection's FTP settings into builder properties and resolve any private key into raw key
 * text. ProtocolConnection then pushes those properties onto a client, filling unset values from
 * global options and standard proxy ports. The parameterless overload creates a fresh client,
 * while the other configures the caller's client and returns that same instance.
 */
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.DaldevelProtocols.ClientBuilders;

public class SftpClientBuilder : BaseClientBuilder
{
    /// <summary>
    /// Most settings are copied one to one; the server type and private key are translated, and the
    /// proxy values are kept for ProtocolConnection to apply only when UseProxy is set.
    /// </summary>
    public SftpClientBuilder(FtpConnection ftpConnection, Connection connection)
    {
        Hostname = ftpConnection.Host;
        Port = ftpConnection.Port;
        Username = ftpConnection.UserName;
        Password = ftpConnection.Password;
        PreConnectionBlob = ftpConnection.PreConnectionBlob;
        ShowHiddenFiles = ftpConnection.ShowHiddenFiles;
        StartingLocation = ftpConnection.StartingLocation;
        HomeDirectory = ftpConnection.Directory;
        PrivateKeyType = ftpConnection.PrivateKeyType;
        Data = ftpConnection.PrivateKeyData;
        PrivateKeyPassPhrase = ftpConnection.PrivateKeyPassPhrase;
        VerboseLevel = (short)ftpConnection.VerboseLevel;

        // SFTPServerType to ServerType
        ServerType = ftpConnection.ServerType switch
        {
            ProtocolsServerType.FileZillaCS => ServerType.FileZillaCS,
            ProtocolsServerType.SerNet => ServerType.SerNet,
            ProtocolsServerType.OpenSSH => ServerType.OpenSSH,
            _ => ServerType.Auto
        };

        if (ftpConnection?.PrivateKeyType != PrivateKeyType.None)
        {
            // Resolves the key text from the stored key type, inline data and file name, with the
            // owning connection passed along.
            var privateKeyData = PrivateKeyHelper.GetPrivateKeyData(ftpConnection.PrivateKeyType, ftpConnection.PrivateKeyData, ftpConnection.PrivateKeyFileName, connection);
            // Only non-empty key text switches the type to Raw and fills SshKeyData, which is what
            // ProtocolConnection sends; an empty result leaves SshKeyData unset, so no key is
            // applied.
            if (!string.IsNullOrEmpty(privateKeyData))
            {
                PrivateKeyType = PrivateKeyType.Raw;
                SshKeyData = privateKeyData;
            }
            PrivateKeyPassPhrase = ftpConnection.PrivateKeyPassPhrase;
        }
        
        UseProxy = ftpConnection.UseProxy;
        
        FtpProxyType = ftpConnection.ProxyType;
        ProxyHost = ftpConnection.ProxyUrl;
        ProxyPort = ftpConnection.ProxyPort;
        ProxyUser = ftpConnection.ProxyUserName;
        ProxyPassword = ftpConnection.ProxyPassword;

        ServerCommand = ftpConnection.ServerCommand;
        LogToFile = ftpConnection.LogToFile;
        PreserveTimestamps = ftpConnection.PreserveTimestamps;
    }

    /// <summary>
    /// Uses the connection's own Ftp settings as the source and passes the connection on for key
    /// resolution.
    /// </summary>
    public SftpClientBuilder(Connection connection): this(connection.Ftp, connection)
    {
    }

    public string Data { get; set; }
    
    public DefaultBoolean PreserveTimestamps { get; set; }
    
    public string FileName { get; set; }
    
    public FtpProxyType FtpProxyType { get; set; }
    
    public string HomeDirectory { get; set; }

    public string Hostname { get; set; }

    public sealed override bool LogToFile { get; set; }

    public string Password { get; set; }

    public string PreConnectionBlob { get; set; }

    public int Port { get; set; }

    public string PrivateKeyPassPhrase { get; set; }

    public PrivateKeyType PrivateKeyType { get; set; }
    
    /// <summary>
    /// Used with either the HTTP or SOCKS4/4a/5 protocol.
    /// </summary>
    public string ProxyHost { get; set; }

    /// <summary>
    /// The password to use when authenticating with the proxy using HTTP or SOCKS5 authentication.
    /// </summary>
    public string ProxyPassword { get; set; }

    /// <summary>
    /// The port to use when connecting to the proxy.
    /// </summary>
    public int ProxyPort { get; set; }

    /// <summary>
    /// The username to use when authenticating with the proxy using HTTP or SOCKS5 authentication.
    /// </summary>
    public string ProxyUser { get; set; }

    public string ServerCommand { get; set; }

    public ServerType ServerType { get; set; }

    public string StartingLocation { get; set; }

    public bool UseProxy { get; set; }

    /// <summary>
    /// The username to use when authenticating with the server.
    /// </summary>
    public string Username { get; set; }

    public bool ShowHiddenFiles { get; set; }

    public short VerboseLevel { get; set; }
    
    /// <summary>
    /// Configures the supplied client in place and returns it, so the caller receives the same
    /// object it passed in.
    /// </summary>
    public IDaldevelProtocolsClient ProtocolConnection(SftpClient sftpClient)
    {
        sftpClient.TransferBufferSize = 20000;
        sftpClient.Host = Hostname;
        sftpClient.Port = Port;
        sftpClient.PreConnectionBlob = PreConnectionBlob;
        sftpClient.User = Username;
        // An empty password leaves the client's Password unchanged rather than setting it to an
        // empty value; otherwise the text is converted through SecretStringUtils first.
        if (!string.IsNullOrEmpty(Password))
        {
            var passwd = SecretStringUtils.FromString(Password);
            sftpClient.Password = passwd;
        }

        // The key passphrase is applied only together with a resolved key, so a passphrase without
        // key text is ignored.
        if (!string.IsNullOrEmpty(SshKeyData))
        {
            sftpClient.SshKeyData = SshKeyData;
            if (!string.IsNullOrEmpty(PrivateKeyPassPhrase))
            {
                sftpClient.SshKeyPassword = SecretStringUtils.FromString(PrivateKeyPassPhrase);
            }
        }

        sftpClient.IsShowingHiddenFiles = ShowHiddenFiles;
        sftpClient.VerboseLevel = VerboseLevel;
        sftpClient.ServerType = ServerType;
        // An empty command leaves the client's own ServerCommand in place.
        if (!string.IsNullOrEmpty(ServerCommand))
        {
            sftpClient.ServerCommand = ServerCommand;
        }

        // PreserveTimestamps is three-state: Default defers to the global SFTP option, so Default
        // with the option set to Yes gives PreserveTime true, while No in either place gives
        // false.
        var ts = PreserveTimestamps;
        if (ts == DefaultBoolean.Default)
        {
            ts = OptionManager.Options.SFTPPreserveTimestamps;
        }
        sftpClient.PreserveTime = (ts == DefaultBoolean.Yes);

        // Without a proxy the method returns here, so any stored proxy host, port or credentials
        // are ignored.
        if (!UseProxy)
        {
            return sftpClient;
        }
        
        sftpClient.ProxyHost = ProxyHost;
        sftpClient.ProxyPort = ProxyPort;
        sftpClient.ProxyUser = ProxyUser;
        if (!string.IsNullOrEmpty(ProxyPassword))
        {
            var passwd = SecretStringUtils.FromString(ProxyPassword);
            sftpClient.ProxyPassword = passwd;
        }
            
        // For HTTP and the SOCKS types, a port of 0 is treated as unset and replaced with the
        // usual port; any other proxy type keeps the host, port and user set above but leaves
        // ProxyType unchanged.
        if (FtpProxyType == FtpProxyType.HTTP)
        {

            sftpClient.ProxyType = ProxyType.SSHTunnelHttpConnect;
            // For example, port 0 becomes 80, while 3128 stays 3128.
            sftpClient.ProxyPort = sftpClient.ProxyPort == 0 ? 80 : sftpClient.ProxyPort;

        }
        else if (FtpProxyType == FtpProxyType.SOCKS4)
        {
            sftpClient.ProxyType = ProxyType.Socks4;
            // SOCKS4, SOCKS4a and SOCKS5 all fall back to port 1080 when the port is 0.
            sftpClient.ProxyPort = sftpClient.ProxyPort == 0 ? 1080 : sftpClient.ProxyPort;
        }
        else if (FtpProxyType == FtpProxyType.SOCKS5)
        {
            sftpClient.ProxyType = ProxyType.Socks5;
            sftpClient.ProxyPort = sftpClient.ProxyPort == 0 ? 1080 : sftpClient.ProxyPort;
        }
        else if (FtpProxyType == FtpProxyType.SOCKS4a)
        {
            sftpClient.ProxyType = ProxyType.Socks4A;
            sftpClient.ProxyPort = sftpClient.ProxyPort == 0 ? 1080 : sftpClient.ProxyPort;
        }

        return sftpClient;
    }

    /// <summary>
    /// Each call builds a new SftpClient, so separate calls never share client state.
    /// </summary>
    public override IDaldevelProtocolsClient ProtocolConnection()
    {
        var fileTransport = new SftpClient();
        return ProtocolConnection(fileTransport);
    }
}
