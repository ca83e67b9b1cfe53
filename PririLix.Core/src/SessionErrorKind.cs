namespace PririLix.Core;

/// <summary>
/// Error category surfaced by <see cref="ISession.ErrorOccurred"/>.
/// Processors classify connection failures by mapping exception types
/// (<c>Exception.GetType()</c>) to a kind, instead of parsing text
/// messages (which vary by locale and by SSL version).
/// <para>
/// Each processor maps whatever its backend reports: connection failures, and failures
/// of individual capabilities such as <see cref="DisplayError"/>,
/// <see cref="ClipboardError"/> and <see cref="InputError"/>.
/// A category a given protocol has no analog for is simply never surfaced by it.
/// </para>
/// </summary>
public enum SessionErrorKind
{
    /// <summary>Exception or cause not mapped by the processor.</summary>
    Unknown,

    /// <summary>Offline network, host not found or connection refused.</summary>
    NetworkUnreachable,

    /// <summary>Connection dropped after having been established.</summary>
    ConnectionLost,

    /// <summary>Operation exceeded its timeout (connection, reading, writing).</summary>
    Timeout,

    /// <summary>Cancelled by the user/token.</summary>
    Canceled,

    /// <summary>The server requires credentials (e.g. SPICE password) and they weren't provided.</summary>
    CredentialsRequired,

    /// <summary>Server rejected the credentials provided.</summary>
    AuthenticationFailed,

    /// <summary>Failure during secure channel (TLS) negotiation with the server.</summary>
    SecurityNegotiationFailed,

    /// <summary>User rejected the server's public key (host key changed).</summary>
    ServerKeyRejected,

    /// <summary>The server certificate wasn't accepted by the configured TLS validation
    /// callback.</summary>
    CertificateRejected,

    /// <summary>Failure when establishing/using secure channel encryption
    /// (keys, protocol incompatibility).</summary>
    EncryptionFailed,

    /// <summary>The server responded with an unexpected or unsupported protocol message.</summary>
    ProtocolError,

    /// <summary>The server/client requested a feature not implemented by the processor
    /// (e.g. an authentication method not supported).</summary>
    UnsupportedFeature,

    /// <summary>Invalid connection parameters (e.g. desktop size beyond the limit,
    /// invalid settings).</summary>
    ConfigurationError,

    /// <summary>The remote host closed the connection cleanly.</summary>
    RemoteDisconnected,

    /// <summary>A display (graphics channel) fault: the display buffer or graphics pipeline
    /// failed independently of the connection.</summary>
    DisplayError,

    /// <summary>A clipboard fault.</summary>
    ClipboardError,

    /// <summary>An input fault while sending keyboard/mouse input.</summary>
    InputError,

    /// <summary>Unexpected internal error (bug, inconsistent state).</summary>
    Internal,

    /// <summary>The server authenticated but denied access to the session —
    /// e.g. the user in the request is disabled, needs to change their password, or
    /// lacks permission to connect. Distinct from
    /// <see cref="AuthenticationFailed"/> (wrong credentials): here the credentials were
    /// accepted, but something else denied access, and retrying the same
    /// credentials immediately won't resolve it.</summary>
    AccessDenied,

    /// <summary>A failure while transferring a remote file to or from the host — the file
    /// reached the host but could not be written or created there, or reading it
    /// locally failed.</summary>
    FileTransferError,

    /// <summary>An operation was requested in a session state that does not allow it
    /// (e.g. connecting twice, sending while disconnected).</summary>
    InvalidState,

    /// <summary>A write to the connection failed, or the connection no longer accepts writes.</summary>
    WriteFailed,

    /// <summary>The server does not support the requested write (e.g. a clipboard request).</summary>
    WriteNotSupported,

    /// <summary>Sending on an established transport failed without ending the session.</summary>
    TransportFailure,

    /// <summary>The protocol handshake could not be completed.</summary>
    HandshakeFailed,

    /// <summary>The negotiated security type could not be layered over the transport.</summary>
    TransportUpgradeFailed,

    /// <summary>The server ended the session, or accepted the login but refused a session.</summary>
    SessionTerminated,

    /// <summary>The server asked the client to reconnect.</summary>
    Reconnect,

    /// <summary>The server is busy or has no free connection.</summary>
    ServerUnavailable,

    // Names other processors use for the categories above.
    Unspecified = Unknown,
    Connection = NetworkUnreachable,
    ConnectionFailed = NetworkUnreachable,
    ConnectionFailure = NetworkUnreachable,
    ConnectionRefused = NetworkUnreachable,
    Network = ConnectionLost,
    ConnectionClosed = ConnectionLost,
    Cancelled = Canceled,
    Authentication = AuthenticationFailed,
    AuthenticationError = AuthenticationFailed,
    SecurityNegotiation = SecurityNegotiationFailed,
    Tls = SecurityNegotiationFailed,
    TlsHandshake = SecurityNegotiationFailed,
    TlsFailed = SecurityNegotiationFailed,
    TlsAuthenticationFailure = CertificateRejected,
    Protocol = ProtocolError,
    ProtocolViolation = ProtocolError,
    Unsupported = UnsupportedFeature,
    NotSupported = UnsupportedFeature,
    TransportNotSupported = UnsupportedFeature,
    UnsupportedHypervisorVersion = UnsupportedFeature,
    Configuration = ConfigurationError,
    ResourceLimit = ConfigurationError,
    RenderingFailed = DisplayError,
    ClipboardFailed = ClipboardError,
    InternalError = Internal,
    Unauthorized = AccessDenied,
    NotAuthorized = AccessDenied,
    Forbidden = AccessDenied,
    FileTransferFailed = FileTransferError
}
