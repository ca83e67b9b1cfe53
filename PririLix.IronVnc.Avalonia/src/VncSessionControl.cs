using System.Text;
using Avalonia;
using Avalonia.Input;
using Avalonia.Input.TextInput;
using Avalonia.Threading;
using Daldevel.IronVnc;
using PririLix.Avalonia.Core;
using PririLix.Core;
using PririLix.IronVnc.Avalonia.Keyboard;
using PririLix.IronVnc.Core;
using PririLix.IronVnc.Core.Keyboard;

namespace PririLix.IronVnc.Avalonia;

/// <summary>
/// Connects to a VNC server and shows its screen; keys, pointer, wheel and text go to the server,
/// and the server's cursor shape and clipboard come back. Session events are passed on to the host
/// on the UI thread.
/// </summary>
public class VncSessionControl : SessionViewBase
{
    private readonly object _disconnectGate = new();
    private readonly MobileTextInput _textInput;
    private readonly SentWordClient _textClient;
    private VncSession? _session;
    private VncKeyboard? _keyboard;
    private IKeyboardController? _keyboardController;
    private LinuxKeyTranslator? _linuxTranslator;
    private IDisposable? _scrollMonitor;
    private Task? _disconnectTask;
    private bool _supportSoftKeyboardAutocorrect;

    public VncSessionControl()
    {
        _textInput = new MobileTextInput(this);
        _textClient = new SentWordClient(this);
        KeyDown += OnKeyDown;
        KeyUp += OnKeyUp;
        TextInput += OnTextInput;
        TextInputMethodClientRequested += (_, e) => e.Client = _textClient;
        if (Mobile is not null)
        {
            Mobile.SoftKeyboardPaneStateChanged += (_, visible) =>
            {
                IsSoftKeyboardVisible = visible;
                _textInput.ApplySuggestionPolicy();
            };
        }
    }

    /// <summary>Raised on the UI thread with the text the server put on its clipboard.</summary>
    public event EventHandler<string>? ClipboardReceived;

    public VncSession? Session => _session;

    public override SessionState State => _session?.State ?? SessionState.Idle;

    protected override bool HasSession => _session is not null;

    /// <summary>The server's keyboard quirks; the standard ones when null. Read when connecting.</summary>
    public IVncKeyboardVariant? KeyboardVariant { get; set; }

    /// <summary>On Windows, take system keys (Alt+Tab, the Windows key) while the view has focus. Read when connecting.</summary>
    public bool CaptureSystemKeys { get; set; }

    /// <summary>Named keys sent in place of the local modifiers; null sends the modifier itself. Read when connecting.</summary>
    public (NamedKey Key, KeyLocation Location)? CtrlOverride { get; set; }

    public (NamedKey Key, KeyLocation Location)? AltOverride { get; set; }

    public (NamedKey Key, KeyLocation Location)? ShiftOverride { get; set; }

    public (NamedKey Key, KeyLocation Location)? SuperOverride { get; set; }

    /// <summary>Let a soft keyboard's autocorrection replace the word just typed on the server.</summary>
    public bool SupportSoftKeyboardAutocorrect
    {
        get => _supportSoftKeyboardAutocorrect;
        set
        {
            _supportSoftKeyboardAutocorrect = value;
            _textInput.ApplySuggestionPolicy();
        }
    }

    public bool IsSoftKeyboardVisible { get; private set; }

    public async Task ConnectAsync(VncSessionSettings settings, CancellationToken cancellationToken = default)
    {
        // Any earlier session is fully torn down before a new renderer and session replace it.
        try
        {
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
        // The renderer starts empty, so the session asks the server for no size of its own and
        // takes the server's.
        Renderer = new AvaloniaRenderer(0, 0);
        Attach(new VncSession(Renderer, settings));
        BindRenderer();
        StartPresentLoop();
        await _session!.ConnectAsync(cancellationToken);
    }

    /// <summary>
    /// Gives the connected session and its renderer away, still connected, for another view to
    /// adopt; this view is left empty.
    /// </summary>
    public VncSessionHandoff? HandOff()
    {
        var session = _session;
        var renderer = Renderer;
        if (session is null || renderer is null)
        {
            return null;
        }

        Detach(session);
        StopPresentLoop();
        ResetPointerState();
        DisplayImage.Source = null;
        Renderer = null;
        return new VncSessionHandoff(session, renderer, PresentationState);
    }

    /// <summary>Shows a session handed off by another view, as that view presented it.</summary>
    public async Task AdoptAsync(VncSessionHandoff handoff)
    {
        try
        {
            await DisconnectAsync();
        }
        finally
        {
            lock (_disconnectGate)
            {
                _disconnectTask = null;
            }
        }

        var (session, renderer, presentation) = handoff.Take();
        ClearSuspendedState();
        Renderer = renderer;
        Attach(session);
        ApplyPresentationState(presentation);
        BindRenderer();
        StartPresentLoop();
        NotifyStateChanged(session.State);
    }

    public override Task DisconnectAsync()
    {
        lock (_disconnectGate)
        {
            // Callers that disconnect at the same time share one pending task.
            return _disconnectTask ??= DisconnectCoreAsync();
        }
    }

    private async Task DisconnectCoreAsync()
    {
        var session = Interlocked.Exchange(ref _session, null);
        try
        {
            if (session is not null)
            {
                Detach(session);
                try
                {
                    await session.DisconnectAsync();
                }
                finally
                {
                    session.Dispose();
                }
            }
        }
        finally
        {
            await Dispatcher.UIThread.InvokeAsync(() =>
            {
                StopPresentLoop();
                Renderer?.Dispose();
                Renderer = null;
                ResetPointerState();
                _textInput.Reset();
                DisplayImage.Source = null;
                Cursor = null;
            });
        }
    }

    public void SendCtrlAltDelete()
    {
        if (!InputSuppressed)
        {
            _keyboard?.SendCtrlAltDelete();
        }
    }

    /// <summary>Types text on the server, one key press per character.</summary>
    public void SendText(string text)
    {
        if (_keyboard is null || InputSuppressed || string.IsNullOrEmpty(text))
        {
            return;
        }

        _keyboard.SendText(text);
        foreach (var rune in text.EnumerateRunes())
        {
            _textInput.NoteCodePointSent(rune.Value);
        }
    }

    /// <summary>Puts text on the server's clipboard.</summary>
    public void SendClipboardText(string text)
    {
        if (!InputSuppressed)
        {
            _session?.SendClipboardText(text);
        }
    }

    /// <summary>Tells the soft keyboard the word it may correct has changed.</summary>
    internal void NoteSurroundingTextChanged() => _textClient.NotifyChanged();

    protected override void SendPointerMove(int x, int y) => _session?.SendMouseMove(x, y);

    protected override void SendPointerButton(int button, bool isDown)
    {
        if (isDown)
        {
            // A click moves the remote caret, so the word being typed is no longer the last one.
            _textInput.NoteCaretMoved();
        }

        _session?.SendMouseButton(button, isDown);
    }

    protected override void SendPointerWheel(double xSteps, double ySteps) => _session?.SendMouseWheel(xSteps, ySteps);

    protected override void OnGotFocus(FocusChangedEventArgs e)
    {
        base.OnGotFocus(e);
        _keyboardController?.EnableCapture();
    }

    /// <summary>Keys still held when focus goes are released, so none stays down on the server.</summary>
    protected override void OnInputFocusLost()
    {
        _keyboardController?.DisableCapture();
        _linuxTranslator?.Reset();
        _textInput.Reset();
    }

    protected override void OnSuspendCore() => OnInputFocusLost();

    private void Attach(VncSession session)
    {
        _session = session;
        session.StateChanged += OnSessionStateChanged;
        session.ErrorOccurred += OnSessionErrorOccurred;
        session.DisplaySizeChanged += OnDisplaySizeChanged;
        session.RemoteCursorChanged += OnRemoteCursorChanged;
        session.RemoteCursorMoved += OnRemoteCursorMoved;
        session.RemoteCursorHidden += OnRemoteCursorHidden;
        session.ClipboardReceived += OnSessionClipboardReceived;

        _keyboard = new VncKeyboard(session, KeyboardVariant);
        var overrides = new ModifierOverrides(CtrlOverride, AltOverride, ShiftOverride, SuperOverride);
        _keyboardController = KeyboardControllerFactory.Create(
            session,
            _keyboard,
            () => IsKeyboardFocusWithin && !InputSuppressed && session.State == SessionState.Connected,
            CaptureSystemKeys,
            overrides);
        _linuxTranslator = KeyboardControllerFactory.CreateTranslator(_keyboard, overrides);
        _scrollMonitor = MacScrollMonitor.Install(OnMacScroll);
        if (IsKeyboardFocusWithin)
        {
            _keyboardController?.EnableCapture();
        }
    }

    private void Detach(VncSession session)
    {
        session.StateChanged -= OnSessionStateChanged;
        session.ErrorOccurred -= OnSessionErrorOccurred;
        session.DisplaySizeChanged -= OnDisplaySizeChanged;
        session.RemoteCursorChanged -= OnRemoteCursorChanged;
        session.RemoteCursorMoved -= OnRemoteCursorMoved;
        session.RemoteCursorHidden -= OnRemoteCursorHidden;
        session.ClipboardReceived -= OnSessionClipboardReceived;
        _keyboardController?.Dispose();
        _keyboardController = null;
        _linuxTranslator?.Reset();
        _linuxTranslator = null;
        _scrollMonitor?.Dispose();
        _scrollMonitor = null;
        _keyboard = null;
        if (ReferenceEquals(_session, session))
        {
            _session = null;
        }
    }

    // ── Keyboard ─────────────────────────────────────────────────────────────

    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (_keyboard is null || InputSuppressed)
        {
            return;
        }

        if (_textInput.ConsumeImeDeleteKey(e.Key))
        {
            e.Handled = true;
            return;
        }

        _textInput.BeginKeyPress();
        // On Linux, XKB resolves the key with the local layout; what it can't resolve falls to the
        // fixed table below.
        if (_linuxTranslator is not null && _linuxTranslator.HandleKeyDown(e.PhysicalKey, e.KeyModifiers))
        {
            _textInput.RecordPressedKeysym(e, 0);
            e.Handled = true;
            return;
        }

        if (KeyMapper.TryGetNamedKey(e.Key, out var namedKey, out var location))
        {
            _keyboard.SendNamedKey(namedKey, location, isDown: true);
            _textInput.NoteNamedKeySent(namedKey);
            e.Handled = true;
            return;
        }

        var keysym = KeyMapper.ToVncKeysym(e.Key, e.KeyModifiers);
        if (keysym == 0)
        {
            // Left to the text input that follows.
            return;
        }

        _keyboard.SendKeysym(keysym, isDown: true);
        _textInput.RecordPressedKeysym(e, keysym);
        _textInput.NoteKeysymSent(keysym);
        e.Handled = true;
    }

    private void OnKeyUp(object? sender, KeyEventArgs e)
    {
        if (_keyboard is null)
        {
            return;
        }

        if (_linuxTranslator is not null && _linuxTranslator.HandleKeyUp(e.PhysicalKey, e.KeyModifiers))
        {
            _textInput.TryTakePressedKeysym(e, out _);
            e.Handled = true;
            return;
        }

        if (KeyMapper.TryGetNamedKey(e.Key, out var namedKey, out var location))
        {
            _keyboard.SendNamedKey(namedKey, location, isDown: false);
            e.Handled = true;
            return;
        }

        // The release sends the keysym the press sent, even if Shift changed in between.
        if (_textInput.TryTakePressedKeysym(e, out var keysym))
        {
            _keyboard.SendKeysym(keysym, isDown: false);
            e.Handled = true;
        }
    }

    private void OnTextInput(object? sender, TextInputEventArgs e)
    {
        if (_keyboard is null || InputSuppressed || string.IsNullOrEmpty(e.Text))
        {
            return;
        }

        _textInput.BeginTextCommit();
        e.Handled = true;
        // A key press that already sent its character leaves its text input unsent.
        if (_textInput.ConsumeDuplicateTextInput() || _textInput.TryApplyCorrection(e.Text))
        {
            return;
        }

        SendText(e.Text);
    }

    /// <summary>Precise macOS scrolling goes to an Apple server as its own scroll events.</summary>
    private bool OnMacScroll(short deltaX, short deltaY, int pointDeltaX, int pointDeltaY, uint scrollPhase, uint momentumPhase)
    {
        var session = _session;
        if (session is null || !session.IsArd || !IsPointerOver || InputSuppressed)
        {
            return false;
        }

        session.SendArdScrollWheel(deltaX, deltaY, pointDeltaX, pointDeltaY, scrollPhase, momentumPhase, 0, 0);
        return true;
    }

    // ── Session events ───────────────────────────────────────────────────────

    private void OnSessionStateChanged(object? sender, SessionState state) => NotifyStateChanged(state);

    private void OnSessionErrorOccurred(object? sender, SessionError error) => NotifyError(error);

    private void OnDisplaySizeChanged(object? sender, (int Width, int Height) size) => RebindDisplayImage();

    private void OnSessionClipboardReceived(object? sender, string text)
        => Dispatcher.UIThread.Post(() => ClipboardReceived?.Invoke(this, text));

    private void OnRemoteCursorMoved(object? sender, (int X, int Y) position)
        => Dispatcher.UIThread.Post(() =>
        {
            if (Mobile is not null)
            {
                Mobile.SetRemotePointerPosition(position.X, position.Y);
            }
        });

    /// <summary>
    /// The server leaves its cursor out of the picture and sends its shape instead: the local
    /// pointer takes that shape (on mobile, the pointer overlay does).
    /// </summary>
    private void OnRemoteCursorChanged(object? sender, RemoteCursor cursor)
        => Dispatcher.UIThread.Post(() =>
        {
            if (Mobile is not null)
            {
                Mobile.SetRemotePointerSprite(cursor.Width, cursor.Height, cursor.HotspotX, cursor.HotspotY, cursor.Rgba);
                return;
            }

            Cursor = new Cursor(PointerSprites.CreateBitmap(cursor.Width, cursor.Height, cursor.Rgba), new PixelPoint(cursor.HotspotX, cursor.HotspotY));
        });

    private void OnRemoteCursorHidden(object? sender, EventArgs e)
        => Dispatcher.UIThread.Post(() =>
        {
            if (Mobile is not null)
            {
                Mobile.ClearRemotePointerSprite();
                return;
            }

            Cursor = new Cursor(StandardCursorType.None);
        });

    /// <summary>
    /// Gives a soft keyboard the word last typed on the server as the text around the caret, so
    /// its autocorrection can offer a replacement.
    /// </summary>
    private sealed class SentWordClient : TextInputMethodClient
    {
        private readonly VncSessionControl _owner;

        public SentWordClient(VncSessionControl owner) => _owner = owner;

        public override Visual TextViewVisual => _owner;

        public override bool SupportsPreedit => false;

        public override bool SupportsSurroundingText => true;

        public override string SurroundingText => _owner._textInput.SentWord;

        public override Rect CursorRectangle => default;

        public override TextSelection Selection
        {
            get => new(SurroundingText.Length, SurroundingText.Length);
            set
            {
            }
        }

        public void NotifyChanged()
        {
            RaiseSurroundingTextChanged();
            RaiseSelectionChanged();
        }
    }
}
