// Stand-in for Daldevel.IronVnc (not served by NuGet): the library's error kinds and exception.
namespace Daldevel.IronVnc;

public enum IronVncErrorKind
{
    ServerSecurityNegotiationFailed,
    AuthenticationFailed,
    ActiveDirectoryCredentialsRequired,
    VncPasswordRequired,
    AuthenticationLockedOut,
    WrongAuthenticationMode,
    ConnectionRefused,
    ConnectionReset,
    ConnectionClosed,
    ConnectionTimedOut,
    ConnectionAlreadyInProgress,
    NotConnected,
    TlsHandshakeFailed,
    ProtocolError,
    UnexpectedServerResponse,
    MissingPublicKey,
    ServerRequestedReconnect,
    ServerBusy,
    TooManyConnections,
    InvalidArgument,
    MissingHostname,
    InvalidHostname,
    InvalidPort,
    InvalidConfiguration,
    ImageTooLarge,
    NativeAllocationFailure,
    AttributeMissing,
    AttributeOutOfBounds,
    AttributeWrongType,
    ConstraintViolation,
}

public sealed class IronVncError
{
    internal IronVncError(IronVncErrorKind kind) => Kind = kind;

    public IronVncErrorKind Kind { get; }
}

public sealed class IronVncException : Exception
{
    internal IronVncException(IronVncErrorKind kind, string message)
        : base(message)
    {
        Inner = new IronVncError(kind);
    }

    public IronVncError Inner { get; }

    internal static IronVncException Protocol(string message) => new(IronVncErrorKind.ProtocolError, message);
}
