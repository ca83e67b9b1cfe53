using PririLix.Avalonia.Core;
using PririLix.Core;
using PririLix.IronVnc.Core;

using System;
using System.Threading.Tasks;

namespace PririLix.IronVnc.Avalonia;

/// <summary>
/// A connected pair ready to be shown: the session and the renderer that was painting
/// it during preview. Taken over by the host when its window is created.
/// </summary>
/// <remarks>
/// If the window is never shown — the session died before it could be — call
/// <see cref="DisconnectAsync"/> to tear both down.
/// </remarks>
public sealed class VncSessionHandoff : IDisposable
{
    private VncSession? _session;
    private AvaloniaRenderer? _renderer;
    private readonly SessionPresentationState _presentation;
    private readonly object _gate = new();

    internal VncSessionHandoff(
        VncSession session,
        AvaloniaRenderer renderer,
        SessionPresentationState presentation)
    {
        _session = session;
        _renderer = renderer;
        _presentation = presentation;
    }

    /// <summary>The connected session. Adopted by the host window.</summary>
    public VncSession? Session => _session;

    /// <summary>The current state of the session, if it has not been taken yet.</summary>
    public SessionState State => _session?.State ?? SessionState.Idle;

    /// <summary>True once the host has taken ownership.</summary>
    public bool IsSpent => _session is null;

    /// <summary>
    /// Disconnect without ever displaying. The session handoff owns both the session
    /// and its renderer until they are taken by the host window.
    /// </summary>
    public async Task DisconnectAsync()
    {
        // Swap both fields out under the lock so a concurrent Take or second DisconnectAsync sees
        // them as gone; a second call finds nulls and does nothing.
        VncSession? session;
        AvaloniaRenderer? renderer;
        lock (_gate)
        {
            session = _session;
            renderer = _renderer;
            _session = null;
            _renderer = null;
        }

        // The awaited disconnect and disposal run outside the lock, so a slow disconnect never
        // blocks Take.
        try
        {
            if (session is not null)
            {
                await session.DisconnectAsync();
            }
        }
        finally
        {
            session?.Dispose();
            renderer?.Dispose();
        }
    }

    /// <summary>
    /// The returned task is not awaited, so Dispose returns before the disconnect finishes and any
    /// failure in it goes unobserved here.
    /// </summary>
    public void Dispose() => DisconnectAsync();

    internal (VncSession Session, AvaloniaRenderer Renderer, SessionPresentationState Presentation) Take()
    {
        lock (_gate)
        {
            // Ownership passes at most once; after Take or DisconnectAsync both fields are null
            // and the host cannot adopt a torn-down pair.
            if (_session is null || _renderer is null)
            {
                throw new InvalidOperationException("This session handoff has already been adopted or disposed.");
            }

            var session = _session;
            var renderer = _renderer;
            _session = null;
            _renderer = null;

            return (session, renderer, _presentation);
        }
    }
}
