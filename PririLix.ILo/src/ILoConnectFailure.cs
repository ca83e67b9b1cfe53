namespace PririLix.ILo;

/// <summary>
/// Why a console connection failed: a failure of the transport or the Redfish login, or the
/// status the iLO answered the console handshake with.
/// </summary>
public enum ILoConnectFailure
{
    /// <summary>The iLO could not be reached.</summary>
    ConnectionFailure,

    /// <summary>The iLO's HTTPS certificate was rejected.</summary>
    UntrustedCertificate,

    /// <summary>The Redfish login refused the credentials.</summary>
    AuthenticationFailed,

    /// <summary>The console refused the session.</summary>
    Denied,

    /// <summary>No console session is free.</summary>
    NoSessions,

    /// <summary>The iLO has no licence for the remote console.</summary>
    NoLicense,

    /// <summary>The iLO reported an error of its own.</summary>
    ServerError,

    /// <summary>The console is in a state that cannot take a session.</summary>
    BadState,

    /// <summary>The iLO reported an internal error.</summary>
    InternalError,
}
