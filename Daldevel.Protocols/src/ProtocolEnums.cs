namespace Daldevel.Protocols;

/// <summary>
/// The _ALL answers apply to the rest of the batch, not just one file.
/// </summary>
public enum FileExistsResponse
{
    FILE_EXISTS_ABORT = 0,
    FILE_EXISTS_SKIP = 1,
    FILE_EXISTS_SKIP_ALL = 2,
    FILE_EXISTS_OVERWRITE = 3,
    FILE_EXISTS_OVERWRITE_ALL = 4,
    // The names the clients answer with when no handler is attached: all overwrite.
    OVERWRITE = FILE_EXISTS_OVERWRITE,
    OVERWRITE_YES = FILE_EXISTS_OVERWRITE,
    FILE_EXISTS_DEFAULT = FILE_EXISTS_OVERWRITE,
    // The names of the GTK file explorer's prompt.
    OverwriteOrResume = FILE_EXISTS_OVERWRITE,
    Skip = FILE_EXISTS_SKIP,
}

public enum FixedSizeOption
{
    Standard = 0,
    Fit = 1,
}

public enum HttpAuthorization
{
    NONE = 0,
    BASIC = 1,
    NTLM = 2,
    DIGEST = 3,
}

public enum LogOverwriteResponse
{
    Append = 0,
    Overwrite = 1,
}

public enum LogType
{
    LOG_TYPE_COMMAND = 0,
    LOG_TYPE_REPLY = 1,
    LOG_TYPE_MESSAGE = 2,
    LOG_TYPE_VERBOSE = 3,
    LOG_TYPE_DEBUG = 4,
    LOG_TYPE_AGENT_ACCESS = 6,
}

/// <summary>
/// Values start at 100; PREFER falls back to the other family, FORCE does not.
/// </summary>
public enum NetworkFamilyHint
{
    IPV_ANY = 100,
    PREFER_IPV4 = 101,
    PREFER_IPV6 = 102,
    FORCE_IPV4 = 103,
    FORCE_IPV6 = 104,
    IPV4_ONLY = FORCE_IPV4,
}

/// <summary>
/// Decides whether the proxy or the local side resolves host names.
/// </summary>
public enum ProxyResolveHint
{
    PROXY_RESOLVE_FORCE_REMOTE = 0,
    PROXY_RESOLVE_FORCE_LOCAL = 1,
}

public enum ProxyType
{
    PROXY_TYPE_NONE = 0,
    PROXY_NONE = PROXY_TYPE_NONE,
    // No proxy configured: the terminal connects with a plain TCP connection.
    PROXY_TYPE_IE = PROXY_TYPE_NONE,
    PROXY_TYPE_SOCKS4 = 1,
    PROXY_TYPE_SOCKS4A = 2,
    PROXY_TYPE_SOCKS5 = 3,
    PROXY_TYPE_HTTP = 4,
    PROXY_TYPE_SSH = 5,
    PROXY_TYPE_TELNET = 6,
    PROXY_TYPE_LOCAL = 7,
    // The names the core's FTP, SFTP and WebDAV data sources configure their clients with; a
    // transparent proxy needs nothing from the client.
    Socks4 = PROXY_TYPE_SOCKS4,
    Socks4A = PROXY_TYPE_SOCKS4A,
    Socks5 = PROXY_TYPE_SOCKS5,
    Socks5bis = PROXY_TYPE_SOCKS5,
    Http = PROXY_TYPE_HTTP,
    Ssh2 = PROXY_TYPE_SSH,
    SshAgent = PROXY_TYPE_SSH,
    SocksTransparent = PROXY_TYPE_NONE,
    // The names the core's native FTP and SFTP client builders use; an SSH tunnel through an HTTP
    // proxy is an HTTP CONNECT proxy.
    SSH = PROXY_TYPE_SSH,
    HTTP = PROXY_TYPE_HTTP,
    SOCKS4 = PROXY_TYPE_SOCKS4,
    SOCKS4A = PROXY_TYPE_SOCKS4A,
    SOCKS5 = PROXY_TYPE_SOCKS5,
    SSHTunnelHttpConnect = PROXY_TYPE_HTTP,
}

/// <summary>
/// Serial handshake, either software or by hardware lines.
/// </summary>
public enum SerialFlowControl
{
    None = 0,
    XonXoff = 1,
    RtsCts = 2,
    DsrDtr = 3,
}

public enum SerialParity
{
    None = 0,
    Odd = 1,
    Even = 2,
    Mark = 3,
    Space = 4,
}

public enum ServerType
{
    AUTO = 0,
    NONE = 1,
    UNIX = 2,
    WINDOWS = 3,
    POWERSHELL = 4,
}

/// <summary>
/// Numbered 0 to 12 here, not by the usual POSIX signal numbers.
/// </summary>
public enum Signal
{
    SIGABRT = 0,
    SIGALRM = 1,
    SIGFPE = 2,
    SIGHUP = 3,
    SIGILL = 4,
    SIGINT = 5,
    SIGKILL = 6,
    SIGPIPE = 7,
    SIGQUIT = 8,
    SIGSEGV = 9,
    SIGTERM = 10,
    SIGUSR1 = 11,
    SIGUSR2 = 12,
}
