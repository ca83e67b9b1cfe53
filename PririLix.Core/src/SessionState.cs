namespace PririLix.Core;

/// <summary>Lifecycle state of an <see cref="ISession"/>.</summary>
public enum SessionState
{
    /// <summary>
    /// Starting state, and the state DisconnectAsync returns the session to.
    /// </summary>
    Disconnected,
    Connecting,
    Connected,
    Disconnecting,
    /// <summary>
    /// Separate from Disconnected so a UI can tell a failed session from a cleanly closed one.
    /// </summary>
    Error,

    // Names other processors use for the same states.
    Idle = Disconnected,
    Errored = Error,
    FailedToConnect = Error
}
