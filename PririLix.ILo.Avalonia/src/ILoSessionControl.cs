/*
 * Hosts a remote console session in an Avalonia view: it creates a session and renderer on
 * connect, forwards keyboard, pointer, wheel, text and power input to the session, and re-raises
 * session notifications on the UI thread. ConnectAsync always awaits a full DisconnectAsync first,
 * so only one session and renderer exist at a time. Disconnects are shared through a cached task
 * guarded by a lock, and the session field is swapped out atomically so input methods see null at
 * once. Teardown finishes on the UI thread, where it clears the renderer, pointer state, wheel
 * remainder and displayed image.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Input;
using Avalonia.Threading;
using PririLix.Avalonia.Core;
using PririLix.Core;

namespace PririLix.ILo.Avalonia;

public class ILoSessionControl : SessionViewBase
{
    private ILoSession? _session;
    private Task? _disconnectTask;
    /// <summary>
    /// Fractional vertical wheel delta carried between wheel events; after each OnPointerWheelCore
    /// it lies strictly between -1 and 1.
    /// </summary>
    private double _wheelAccumulator;

    public event EventHandler<bool>? PowerStateChanged;
    public event EventHandler<ILoHealthState>? HealthStateChanged;
    public event EventHandler<string>? PostCodeReceived;
    public event EventHandler? PostCompleted;
    public event EventHandler<string>? StatusTextChanged;
    public event EventHandler? NoVideo;
    public event EventHandler? UnsupportedVideoMode;
    public event EventHandler<ILoDisconnectReason>? SessionDisconnected;

    public ILoSession? Session => _session;

    /// <summary>
    /// Falls back to Idle whenever no session is held, including during and after teardown.
    /// </summary>
    public override SessionState State => _session?.State ?? SessionState.Idle;

    protected override bool HasSession => _session is not null;

    public ILoSessionControl()
    {
        KeyDown += OnKeyDown;
        KeyUp += OnKeyUp;
    }

    public async Task ConnectAsync(ILoSessionSettings settings, CancellationToken cancellationToken = default)
    {
        try
        {
            // The cached disconnect task is cleared afterwards, even if teardown throws. Otherwise
            // a later DisconnectAsync would return this already-completed task and skip tearing
            // down the new session.
            await DisconnectAsync();
        }
        finally
        {
            lock (_disconnectGate)
            {
                _disconnectTask = null;
            }
        }

        ClearSuspendedState();

        // A fresh 800x600 renderer is made on every connect and handed to the new session. If the
        // awaited connect below throws, the session and renderer stay in place until the next
        // DisconnectAsync.
        Renderer = new AvaloniaRenderer(800, 600);
        _session = new ILoSession(Renderer, settings);
        _session.StateChanged += OnSessionStateChanged;
        _session.ErrorOccurred += OnSessionErrorOccurred;
        _session.DisplaySizeChanged += OnDisplaySizeChanged;
        _session.PowerStateChanged += OnSessionPowerStateChanged;
        _session.HealthStateChanged += OnSessionHealthStateChanged;
        _session.PostCodeReceived += OnSessionPostCodeReceived;
        _session.PostCompleted += OnSessionPostCompleted;
        _session.StatusTextChanged += OnSessionStatusTextChanged;
        _session.NoVideo += OnSessionNoVideo;
        _session.UnsupportedVideoMode += OnSessionUnsupportedVideoMode;
        _session.SessionDisconnected += OnSessionDisconnected;

        BindRenderer();
        StartPresentLoop();
        await _session.ConnectAsync(cancellationToken);
    }

    private readonly object _disconnectGate = new();

    public override Task DisconnectAsync()
    {
        lock (_disconnectGate)
        {
            // Under the lock, concurrent callers all get the same running teardown instead of
            // starting a second one.
            return _disconnectTask ??= DisconnectCoreAsync();
        }
    }

    private async Task DisconnectCoreAsync()
    {
        // Takes the session and nulls the field in one step, so input methods and HasSession stop
        // seeing it before teardown finishes.
        var session = Interlocked.Exchange(ref _session, null);
        try
        {
            if (session is not null)
            {
                // Handlers are detached before disconnecting, so events the session raises while
                // shutting down are not forwarded.
                session.StateChanged -= OnSessionStateChanged;
                session.ErrorOccurred -= OnSessionErrorOccurred;
                session.DisplaySizeChanged -= OnDisplaySizeChanged;
                session.PowerStateChanged -= OnSessionPowerStateChanged;
                session.HealthStateChanged -= OnSessionHealthStateChanged;
                session.PostCodeReceived -= OnSessionPostCodeReceived;
                session.PostCompleted -= OnSessionPostCompleted;
                session.StatusTextChanged -= OnSessionStatusTextChanged;
                session.NoVideo -= OnSessionNoVideo;
                session.UnsupportedVideoMode -= OnSessionUnsupportedVideoMode;
                session.SessionDisconnected -= OnSessionDisconnected;
                try
                {
                    await session.DisconnectAsync();
                }
                finally
                {
                    // Disposed even when DisconnectAsync throws.
                    session.Dispose();
                }
            }
        }
        finally
        {
            // Runs even when there was no session, so view state is reset on the UI thread every
            // time.
            await Dispatcher.UIThread.InvokeAsync(() =>
            {
                StopPresentLoop();
                Renderer?.Dispose();
                Renderer = null;
                ResetPointerState();
                _wheelAccumulator = 0;
                DisplayImage.Source = null;
            });
        }
    }

    public void SendPowerCommand(ILoPowerCommand command)
    {
        // Power commands are gated on ViewOnly, while the other input paths check InputSuppressed.
        if (ViewOnly)
        {
            return;
        }

        _session?.SendPowerCommand(command);
    }

    public void SendCtrlAltDelete()
    {
        if (InputSuppressed)
        {
            return;
        }

        _session?.SendCtrlAltDelete();
    }

    public Task SendTextAsync(string text, CancellationToken cancellationToken = default)
    {
        if (InputSuppressed)
        {
            return Task.CompletedTask;
        }

        // With no session this returns a completed task and the text is dropped.
        return _session?.SendTextAsync(text, cancellationToken) ?? Task.CompletedTask;
    }

    protected override void SendPointerMove(int x, int y) => _session?.SendMouseMove(x, y);

    protected override void SendPointerButton(int button, bool isDown) => _session?.SendMouseButton(button, isDown);

    protected override void OnPointerWheelCore(PointerWheelEventArgs e)
    {
        // Small deltas add up until a whole tick can be sent. For example, three deltas of 0.4
        // reach 1.2, which sends one +1 tick and keeps 0.2. A delta of -2.5 from zero sends two -1
        // ticks and leaves -0.5.
        _wheelAccumulator += e.Delta.Y;
        while (_wheelAccumulator >= 1)
        {
            _session?.SendMouseWheel(1);
            _wheelAccumulator -= 1;
        }

        while (_wheelAccumulator <= -1)
        {
            _session?.SendMouseWheel(-1);
            _wheelAccumulator += 1;
        }

        e.Handled = true;
    }

    protected override void SendPointerWheel(double xSteps, double ySteps)
    {
        // Truncates toward zero, so ySteps 2.7 sends two +1 ticks and -0.5 sends none. xSteps is
        // not used.
        var steps = (int)Math.Abs(ySteps);
        for (int i = 0; i < steps; i++)
        {
            _session?.SendMouseWheel(ySteps > 0 ? 1 : -1);
        }
    }

    /// <summary>
    /// Releases held keys so that keys still down when focus leaves are not left pressed in the
    /// session.
    /// </summary>
    protected override void OnInputFocusLost() => _session?.ReleaseAllKeys();

    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (_session is null || InputSuppressed)
        {
            return;
        }

        // Keys with no HID mapping are left unhandled and keep propagating.
        if (PhysicalKeyMap.TryMap(e.PhysicalKey, out var usage))
        {
            _session.SendKey(usage, true);
            e.Handled = true;
        }
    }

    private void OnKeyUp(object? sender, KeyEventArgs e)
    {
        if (_session is null || InputSuppressed)
        {
            return;
        }

        if (PhysicalKeyMap.TryMap(e.PhysicalKey, out var usage))
        {
            _session.SendKey(usage, false);
            e.Handled = true;
        }
    }

    private void OnSessionStateChanged(object? sender, SessionState state) => NotifyStateChanged(state);

    private void OnSessionErrorOccurred(object? sender, SessionError error) => NotifyError(error);

    /// <summary>
    /// The new size is not used here; only the image binding is refreshed.
    /// </summary>
    private void OnDisplaySizeChanged(object? sender, (int Width, int Height) size)
    {
        RebindDisplayImage();
    }

    private void OnSessionPowerStateChanged(object? sender, bool on)
    {
        // Session events are posted to the UI thread, so subscribers run there after this handler
        // has returned.
        Dispatcher.UIThread.Post(() => PowerStateChanged?.Invoke(this, on));
    }

    private void OnSessionHealthStateChanged(object? sender, ILoHealthState health)
    {
        Dispatcher.UIThread.Post(() => HealthStateChanged?.Invoke(this, health));
    }

    private void OnSessionPostCodeReceived(object? sender, string code)
    {
        Dispatcher.UIThread.Post(() => PostCodeReceived?.Invoke(this, code));
    }

    private void OnSessionPostCompleted(object? sender, EventArgs e)
    {
        Dispatcher.UIThread.Post(() => PostCompleted?.Invoke(this, EventArgs.Empty));
    }

    private void OnSessionStatusTextChanged(object? sender, string status)
    {
        Dispatcher.UIThread.Post(() => StatusTextChanged?.Invoke(this, status));
    }

    private void OnSessionNoVideo(object? sender, EventArgs e)
    {
        Dispatcher.UIThread.Post(() => NoVideo?.Invoke(this, EventArgs.Empty));
    }

    private void OnSessionUnsupportedVideoMode(object? sender, EventArgs e)
    {
        Dispatcher.UIThread.Post(() => UnsupportedVideoMode?.Invoke(this, EventArgs.Empty));
    }

    private void OnSessionDisconnected(object? sender, ILoDisconnectReason reason)
    {
        Dispatcher.UIThread.Post(() => SessionDisconnected?.Invoke(this, reason));
    }

    protected override void OnSuspendCore() => _session?.ReleaseAllKeys();
}
