using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using PririLix.Core;

namespace PririLix.Avalonia.Core;

/// <summary>
/// Base of the console views. It shows a session's <see cref="AvaloniaRenderer"/> in a scrollable
/// image, scaled as <see cref="ScaleMode"/> says, and turns mouse, wheel and touch input into remote
/// pointer events. A subclass owns the session: it connects it, hands the renderer over
/// (<see cref="Renderer"/>, <see cref="BindRenderer"/>, <see cref="StartPresentLoop"/>), sends the
/// pointer events to it and maps keys.
/// </summary>
public abstract class SessionViewBase : UserControl
{
    private static readonly TimeSpan PresentInterval = TimeSpan.FromMilliseconds(16);
    private readonly HashSet<int> _pressedButtons = new();
    private DispatcherTimer? _presentTimer;
    private long _presentTicks;
    private bool _suspended;
    private ScaleMode _scaleMode;
    private double _zoomFactor = 1;
    private double? _stretchZoomHorizontal;
    private double? _stretchZoomVertical;
    private IPointer? _touch;
    private Point _touchStart;
    private Point _touchLast;
    private long _touchStartTicks;
    private bool _touchMoved;
    private Vector _steerRemainder;

    protected SessionViewBase()
    {
        Focusable = true;
        DisplayImage = new Image
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
        };
        DisplayScrollViewer = new ScrollViewer { Content = DisplayImage };
        if (MobileSessionFeatures.IsSupportedPlatform)
        {
            Mobile = new MobileSessionFeatures(this);
            Content = Mobile.BuildVisualTree();
        }
        else
        {
            Content = DisplayScrollViewer;
        }

        TouchpadSensitivity = Mobile?.DefaultTouchpadSensitivity ?? 1;
        SizeChanged += (_, _) => ApplyScale();
        ApplyScale();
    }

    /// <summary>Raised on the UI thread when the session's state changes.</summary>
    public event EventHandler<SessionState>? StateChanged;

    /// <summary>Raised on the UI thread for each session error.</summary>
    public event EventHandler<SessionError>? ErrorOccurred;

    public abstract SessionState State { get; }

    /// <summary>The renderer the session paints; set by the subclass when it connects.</summary>
    public AvaloniaRenderer? Renderer { get; protected set; }

    /// <summary>The touch behaviour of mobile platforms; null elsewhere.</summary>
    public MobileSessionFeatures? Mobile { get; }

    public SessionGestureSettings GestureSettings { get; } = new();

    /// <summary>Shows the session without sending it any input.</summary>
    public bool ViewOnly { get; set; }

    /// <summary>True while input must not reach the session: view-only, or suspended.</summary>
    public bool InputSuppressed => ViewOnly || _suspended;

    public bool InvertScrollDirection { get; set; }

    public SessionTouchMode TouchMode { get; set; }

    /// <summary>How far the remote pointer moves per unit of finger movement in touchpad mode.</summary>
    public double TouchpadSensitivity { get; set; }

    public ScaleMode ScaleMode
    {
        get => _scaleMode;
        set
        {
            _scaleMode = value;
            ApplyScale();
        }
    }

    /// <summary>The magnification of <see cref="Core.ScaleMode.Native"/>, within 0.1 and the maximum zoom.</summary>
    public double ZoomFactor
    {
        get => _zoomFactor;
        set
        {
            _zoomFactor = Math.Clamp(value, 0.1, Mobile?.DefaultMaximumZoom ?? 8);
            ApplyScale();
        }
    }

    public double? StretchZoomHorizontal
    {
        get => _stretchZoomHorizontal;
        set
        {
            _stretchZoomHorizontal = value;
            ApplyScale();
        }
    }

    public double? StretchZoomVertical
    {
        get => _stretchZoomVertical;
        set
        {
            _stretchZoomVertical = value;
            ApplyScale();
        }
    }

    public SessionPresentationState PresentationState => new(ScaleMode, ZoomFactor, StretchZoomHorizontal, StretchZoomVertical);

    public SessionRenderStats RenderStats => new(Renderer?.ProducedFrames ?? 0, Renderer?.PresentedFrames ?? 0, _presentTicks);

    public void ApplyPresentationState(SessionPresentationState state)
    {
        (_scaleMode, _stretchZoomHorizontal, _stretchZoomVertical) = (state.ScaleMode, state.StretchZoomHorizontal, state.StretchZoomVertical);
        ZoomFactor = state.ZoomFactor;
    }

    public abstract Task DisconnectAsync();

    /// <summary>Pauses presenting and input, for example while the app is in the background.</summary>
    public void Suspend()
    {
        _suspended = true;
        StopPresentLoop();
        ReleasePressedButtons();
        OnSuspendCore();
    }

    public void Resume()
    {
        _suspended = false;
        if (HasSession)
        {
            StartPresentLoop();
        }
    }

    protected internal abstract bool HasSession { get; }

    protected internal Image DisplayImage { get; }

    protected internal ScrollViewer DisplayScrollViewer { get; }

    protected abstract void SendPointerMove(int x, int y);

    /// <summary>Buttons are numbered as <see cref="SessionPointerButton"/>.</summary>
    protected abstract void SendPointerButton(int button, bool isDown);

    /// <summary>Wheel steps; positive is up and right.</summary>
    protected internal abstract void SendPointerWheel(double xSteps, double ySteps);

    protected virtual void OnPointerWheelCore(PointerWheelEventArgs e)
    {
        var sign = InvertScrollDirection ? -1 : 1;
        SendPointerWheel(sign * e.Delta.X, sign * e.Delta.Y);
        e.Handled = true;
    }

    protected virtual void OnInputFocusLost()
    {
    }

    protected virtual void OnSuspendCore()
    {
    }

    protected void ClearSuspendedState() => _suspended = false;

    /// <summary>Posts a session state change to the UI thread's <see cref="StateChanged"/>.</summary>
    protected void NotifyStateChanged(SessionState state) => Dispatcher.UIThread.Post(() => StateChanged?.Invoke(this, state));

    protected void NotifyError(SessionError error) => Dispatcher.UIThread.Post(() => ErrorOccurred?.Invoke(this, error));

    /// <summary>Shows <see cref="Renderer"/>'s bitmap; UI thread.</summary>
    protected void BindRenderer()
    {
        Renderer?.Present();
        DisplayImage.Source = Renderer?.Bitmap;
        ApplyScale();
    }

    /// <summary>Shows the renderer's new bitmap after a resize; safe from any thread.</summary>
    protected void RebindDisplayImage() => Dispatcher.UIThread.Post(PresentFrame);

    protected void StartPresentLoop()
    {
        _presentTimer ??= new DispatcherTimer(PresentInterval, DispatcherPriority.Render, (_, _) => OnPresentTick());
        _presentTimer.Start();
    }

    protected void StopPresentLoop()
    {
        _presentTimer?.Stop();
        Mobile?.OnPresentLoopStopped();
    }

    /// <summary>Forgets the remote pointer and the held buttons, for a session that ended.</summary>
    protected void ResetPointerState()
    {
        _pressedButtons.Clear();
        HasRemotePointer = false;
        _touch = null;
        IsTouchDragging = false;
        Mobile?.OnSessionReset();
        Mobile?.StopPointerCoast();
    }

    // ── Shared with MobileSessionFeatures ────────────────────────────────────

    internal event Action<double>? BottomInsetApplied;

    internal double RenderScaling => TopLevel.GetTopLevel(this)?.RenderScaling ?? 1;

    internal double BottomInset { get; private set; }

    internal int RemotePointerX { get; private set; }

    internal int RemotePointerY { get; private set; }

    internal bool HasRemotePointer { get; private set; }

    internal bool IsTouchDragging { get; private set; }

    internal double VisibleViewportWidth => DisplayScrollViewer.Viewport.Width;

    internal double VisibleViewportHeight => DisplayScrollViewer.Viewport.Height;

    /// <summary>Displayed units per remote pixel, horizontally; 0 before anything is shown.</summary>
    internal double CurrentDisplayedScale() => Renderer is { Width: > 0 } renderer ? DisplayImage.Bounds.Width / renderer.Width : 0;

    internal double CurrentDisplayedScaleVertical() => Renderer is { Height: > 0 } renderer ? DisplayImage.Bounds.Height / renderer.Height : 0;

    /// <summary>Keeps space at the bottom free, for example for a soft keyboard.</summary>
    internal void SetBottomInset(double inset)
    {
        if (Math.Abs(inset - BottomInset) < 0.5)
        {
            return;
        }

        BottomInset = inset;
        DisplayScrollViewer.Margin = new Thickness(0, 0, 0, inset);
        Mobile?.OnBottomInsetChanged(inset);
        BottomInsetApplied?.Invoke(inset);
    }

    /// <summary>Moves the remote pointer, clamped to the remote screen, and sends the move.</summary>
    internal void MoveRemotePointer(int x, int y)
    {
        if (Renderer is not { Width: > 0, Height: > 0 } renderer)
        {
            return;
        }

        RemotePointerX = Math.Clamp(x, 0, renderer.Width - 1);
        RemotePointerY = Math.Clamp(y, 0, renderer.Height - 1);
        HasRemotePointer = true;
        SendPointerMove(RemotePointerX, RemotePointerY);
        Mobile?.InvalidatePointer();
    }

    /// <summary>Records where the server says its pointer is, without sending anything.</summary>
    internal void TrackRemotePointer(int x, int y)
    {
        (RemotePointerX, RemotePointerY, HasRemotePointer) = (x, y, true);
        Mobile?.InvalidatePointer();
    }

    /// <summary>Puts the remote pointer in the middle of the screen when it has no known position.</summary>
    internal void SeedCursorIfUnset()
    {
        if (!HasRemotePointer && Renderer is { Width: > 0, Height: > 0 } renderer)
        {
            MoveRemotePointer(renderer.Width / 2, renderer.Height / 2);
        }
    }

    /// <summary>Sends the pointer's position again, so a click lands where the pointer is shown.</summary>
    internal void SeedCursorForClick()
    {
        SeedCursorIfUnset();
        if (HasRemotePointer)
        {
            MoveRemotePointer(RemotePointerX, RemotePointerY);
        }
    }

    internal void UpdateMouseButton(int button, bool isDown)
    {
        // A release without its press is dropped, so the session never sees an unmatched up.
        if (isDown)
        {
            _pressedButtons.Add(button);
        }
        else if (!_pressedButtons.Remove(button))
        {
            return;
        }

        SendPointerButton(button, isDown);
    }

    // ── Input ────────────────────────────────────────────────────────────────

    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);
        Focus();
        if (!HasSession || InputSuppressed)
        {
            return;
        }

        e.Pointer.Capture(this);
        e.Handled = true;
        if (e.Pointer.Type == PointerType.Touch)
        {
            TouchPressed(e);
            return;
        }

        MovePointerTo(e);
        UpdateMouseButton(ButtonOf(e.GetCurrentPoint(this).Properties.PointerUpdateKind), true);
    }

    protected override void OnPointerMoved(PointerEventArgs e)
    {
        base.OnPointerMoved(e);
        if (!HasSession || InputSuppressed)
        {
            return;
        }

        if (e.Pointer.Type == PointerType.Touch)
        {
            TouchMoved(e);
        }
        else
        {
            MovePointerTo(e);
        }
    }

    protected override void OnPointerReleased(PointerReleasedEventArgs e)
    {
        base.OnPointerReleased(e);
        if (!HasSession || InputSuppressed)
        {
            return;
        }

        e.Pointer.Capture(null);
        e.Handled = true;
        if (e.Pointer.Type == PointerType.Touch)
        {
            TouchReleased(e);
            return;
        }

        MovePointerTo(e);
        UpdateMouseButton(ButtonOf(e.GetCurrentPoint(this).Properties.PointerUpdateKind), false);
    }

    protected override void OnPointerWheelChanged(PointerWheelEventArgs e)
    {
        base.OnPointerWheelChanged(e);
        if (HasSession && !InputSuppressed)
        {
            OnPointerWheelCore(e);
        }
    }

    protected override void OnLostFocus(FocusChangedEventArgs e)
    {
        base.OnLostFocus(e);
        ReleasePressedButtons();
        OnInputFocusLost();
    }

    private static int ButtonOf(PointerUpdateKind kind) => kind switch
    {
        PointerUpdateKind.MiddleButtonPressed or PointerUpdateKind.MiddleButtonReleased => (int)SessionPointerButton.Middle,
        PointerUpdateKind.RightButtonPressed or PointerUpdateKind.RightButtonReleased => (int)SessionPointerButton.Right,
        _ => (int)SessionPointerButton.Left,
    };

    /// <summary>Maps a point on the image to the remote pixel under it.</summary>
    private void MovePointerTo(PointerEventArgs e)
    {
        var bounds = DisplayImage.Bounds;
        if (Renderer is not { Width: > 0, Height: > 0 } renderer || bounds.Width <= 0 || bounds.Height <= 0)
        {
            return;
        }

        var point = e.GetPosition(DisplayImage);
        MoveRemotePointer((int)(point.X * renderer.Width / bounds.Width), (int)(point.Y * renderer.Height / bounds.Height));
    }

    private void TouchPressed(PointerPressedEventArgs e)
    {
        _touch = e.Pointer;
        _touchStart = _touchLast = e.GetPosition(this);
        _touchStartTicks = Environment.TickCount64;
        _touchMoved = false;
        _steerRemainder = default;
        if (TouchMode == SessionTouchMode.Direct)
        {
            MovePointerTo(e);
            UpdateMouseButton((int)SessionPointerButton.Left, true);
            return;
        }

        IsTouchDragging = true;
        Mobile?.StopPointerCoast();
        SeedCursorIfUnset();
    }

    private void TouchMoved(PointerEventArgs e)
    {
        if (!ReferenceEquals(e.Pointer, _touch))
        {
            return;
        }

        var position = e.GetPosition(this);
        var delta = position - _touchLast;
        _touchLast = position;
        var travelled = position - _touchStart;
        _touchMoved |= Math.Sqrt((travelled.X * travelled.X) + (travelled.Y * travelled.Y)) > GestureSettings.TouchSlop;
        if (TouchMode == SessionTouchMode.Direct)
        {
            MovePointerTo(e);
            return;
        }

        // In touchpad mode the finger's movement, not its position, steers the pointer; the
        // fraction of a remote pixel carries over to the next move.
        double scaleX = CurrentDisplayedScale(), scaleY = CurrentDisplayedScaleVertical();
        if (scaleX <= 0 || scaleY <= 0)
        {
            return;
        }

        var gain = Mobile?.SteerGain(mayAccelerate: true) ?? TouchpadSensitivity;
        _steerRemainder += new Vector(delta.X * gain / scaleX, delta.Y * gain / scaleY);
        int stepX = (int)_steerRemainder.X, stepY = (int)_steerRemainder.Y;
        _steerRemainder -= new Vector(stepX, stepY);
        if (stepX != 0 || stepY != 0)
        {
            MoveRemotePointer(RemotePointerX + stepX, RemotePointerY + stepY);
        }

        Mobile?.SampleSteerVelocity(position);
    }

    private void TouchReleased(PointerReleasedEventArgs e)
    {
        if (!ReferenceEquals(e.Pointer, _touch))
        {
            return;
        }

        _touch = null;
        if (TouchMode == SessionTouchMode.Direct)
        {
            MovePointerTo(e);
            UpdateMouseButton((int)SessionPointerButton.Left, false);
            return;
        }

        IsTouchDragging = false;
        if (_touchMoved)
        {
            Mobile?.OnSteerReleased();
            return;
        }

        // A touch that stayed put is a click where the pointer is: a left click, or a right click
        // when held for the long-press delay.
        var held = TimeSpan.FromMilliseconds(Environment.TickCount64 - _touchStartTicks);
        var button = (int)(held >= GestureSettings.LongPressDelay ? SessionPointerButton.Right : SessionPointerButton.Left);
        SeedCursorForClick();
        UpdateMouseButton(button, true);
        UpdateMouseButton(button, false);
    }

    private void ReleasePressedButtons()
    {
        foreach (var button in _pressedButtons.ToList())
        {
            UpdateMouseButton(button, false);
        }
    }

    // ── Presentation ─────────────────────────────────────────────────────────

    private void OnPresentTick()
    {
        _presentTicks++;
        PresentFrame();
        Mobile?.OnPresentTick();
    }

    private void PresentFrame()
    {
        var renderer = Renderer;
        if (renderer is null)
        {
            return;
        }

        var presented = renderer.PresentedFrames;
        if (renderer.Present())
        {
            DisplayImage.Source = renderer.Bitmap;
            ApplyScale();
            Mobile?.OnDisplayLayoutUpdated();
        }
        else if (renderer.PresentedFrames != presented)
        {
            DisplayImage.InvalidateVisual();
        }
    }

    private void ApplyScale()
    {
        var fit = _scaleMode == ScaleMode.Fit;
        var scroll = fit ? ScrollBarVisibility.Disabled : ScrollBarVisibility.Auto;
        DisplayScrollViewer.HorizontalScrollBarVisibility = scroll;
        DisplayScrollViewer.VerticalScrollBarVisibility = scroll;
        DisplayImage.Stretch = fit ? Stretch.Uniform : Stretch.Fill;
        (DisplayImage.Width, DisplayImage.Height) = _scaleMode switch
        {
            ScaleMode.Native when Renderer is { } renderer => (renderer.Width * _zoomFactor, renderer.Height * _zoomFactor),
            ScaleMode.Stretch when Bounds.Width > 0 => (Bounds.Width * (_stretchZoomHorizontal ?? 1), (Bounds.Height - BottomInset) * (_stretchZoomVertical ?? 1)),
            _ => (double.NaN, double.NaN),
        };
    }
}
