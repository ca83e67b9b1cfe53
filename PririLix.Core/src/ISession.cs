namespace PririLix.Core;

/// <summary>Top-level session lifecycle — the public API a UI consumes,
/// independent of any UI toolkit or transport.</summary>
public interface ISession : IDisposable
{
    /// <summary>
    /// Every change is reported through StateChanged.
    /// </summary>
    SessionState State { get; }

    /// <summary>
    /// Handlers may run on the network thread, not the UI thread.
    /// </summary>
    event EventHandler<SessionState>? StateChanged;

    /// <summary>Categorized session error. Fires both for recoverable warnings
    /// (<c>IsFatal = false</c>) and for failures that interrupt the session
    /// (<c>IsFatal = true</c>) — see also <see cref="SessionError"/>.</summary>
    event EventHandler<SessionError>? ErrorOccurred;

    /// <summary>Remote display resized; <c>width</c>/<c>height</c> already reflect the
    /// new size when it fires.</summary>
    event EventHandler<(int Width, int Height)>? DisplaySizeChanged;

    /// <summary>
    /// Failures can be reported through ErrorOccurred with a kind, and the state moves through
    /// Connecting.
    /// </summary>
    Task ConnectAsync(CancellationToken cancellationToken = default);

    /// <summary>Disconnects from the remote host and stops the session loop, returning the
    /// session to <see cref="SessionState.Disconnected"/> and firing
    /// <see cref="StateChanged"/>.</summary>
    Task DisconnectAsync();

    // --- Input sent by the client while the session runs ---

    void SendMouseMove(int x, int y);
    /// <summary>
    /// The meaning of button numbers is left to each implementation.
    /// </summary>
    void SendMouseButton(int button, bool isDown);
    /// <summary>
    /// Positive and negative deltas scroll in opposite directions.
    /// </summary>
    void SendMouseWheel(int delta);
}
