using System;
using System.Diagnostics;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Platform;
using Avalonia.Controls.Presenters;
using Avalonia.Input;
using Avalonia.Input.GestureRecognizers;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

namespace PririLix.Avalonia.Core;

/// <summary>
/// Touch behaviour specific to mobile interaction.
/// <para>
/// o Mouse acceleration is available for mouse-like response.
/// o A local full-screen pointer overlay is shown in place of the host cursor.
/// o Soft-keyboard insets keep target crosshairs and captured regions in view.
/// o External presentation insets and layout-only UI keep the crosshair safe.
/// o Remote pointer sprite updates and visibility share one overlay path.
/// </para>
/// </summary>
public sealed class MobileSessionFeatures
{
    private const string AndroidPointerAsset = "avares://PririLix.Avalonia.Core/Assets/default_vnc_cursor.png";
    private const string ApplePointerAsset = "avares://PririLix.Avalonia.Core/Assets/OSXCursor.png";
    // Fallback pointer bitmap used only when the packaged cursor asset fails to
    // load, kept as the last resort so the pointer is never missing. Shorter rows
    // are padded with transparent pixels, with "#" marking black pixels and "."
    // marking white pixels.
    private static readonly string[] FallbackPointerRows =
    [
        "#",
        "##",
        "#.#",
        "#..#",
        "#...#",
        "#....#",
        "#.....#",
        "#......#",
        "#.......#",
        "#........#",
        "#.....#####",
        "#..#..#",
        "#.# #..#",
        "##  #..#",
        "#    #..#",
        "     #..#",
        "      ##",
    ];

    private readonly SessionViewBase _view;
    // Relative coordinates to keep the injected pointer consistent during
    // subsequent moves until it is reset by absolute mouse positioning.
    private double _injectedPointerX = -1;
    private double _injectedPointerY = -1;
    private Panel? _pointerLayer;
    private Image? _pointerImage;
    private TranslateTransform? _pointerTranslate;
    private PointerSprite? _remoteSprite;
    private PointerSprite? _defaultSprite;
    // Use the cursor position in input event coordinates to calculate the firing speed
    private readonly (long Ticks, Point Control)[] _velocitySamples = new (long, Point)[8];
    private int _velocitySampleCount;
    private long _lastCursorSampleTicks;
    private Vector _cursorVelocity;
    private bool _cursorCoasting;
    private long _lastCoastAdvanceTicks;

    /// <summary>
    /// Gets or sets whether to use mouse acceleration
    /// </summary>
    public bool UseMouseAcceleration { get; set; } = true;

    /// <summary>
    /// Gets or sets the share of coast velocity kept per second, in units of 1/5000. Larger values coast longer
    /// </summary>
    public int MouseAccelerationSpeed { get; set; } = 60;

    /// <summary>
    /// Gets or sets the distance between the cursor and the safe edge of the viewport
    /// </summary>
    public double CursorViewMargin { get; set; } = 72;

    /// <summary>
    /// Gets or sets the cursor edge margin while a soft keyboard is visible
    /// </summary>
    public double KeyboardCursorViewMargin { get; set; } = 36;

    /// <summary>
    /// Gets or sets whether pointer movement should move the cursor toward the
    /// visible session when the cursor reaches the edge of the session
    /// </summary>
    public bool MoveCursorTowardSessionBounds { get; set; } = true;

#pragma warning disable ASPAVLN5001, ASPAVLN5003, ASPAVLN5004 // touch-feature composition is represented by the committed registry rather than a direct source graph
    internal MobileSessionFeatures(SessionViewBase view)
    {
        _view = view;

        // Switch between pointer-like response and trackpad-like response based on input.
        view.PointerMoved += (_, e) => MarkPointerSource(e.Pointer.Type);
        view.PointerPressed += (_, e) => MarkPointerSource(e.Pointer.Type);
        view.AttachedToVisualTree += (_, _) => AttachInputPane();
        view.DetachedFromVisualTree += (_, _) => DetachInputPane();
        view.BottomInsetApplied += OnBottomInsetApplied;
    }
#pragma warning restore ASPAVLN5001, ASPAVLN5003, ASPAVLN5004

    /// <summary>Whether this platform uses these touch affordances.</summary>
    public static bool IsSupportedPlatform =>
        OperatingSystem.IsAndroid() || OperatingSystem.IsIOS();

    internal double DefaultTouchpadSensitivity =>
        1;

    internal double DefaultMaximumZoom =>
        // The practical ceiling on mobile is the remote screen resolution
        // (zooming in beyond 1:1 doesn't sharpen anything). Interpreting
        // the maximum magnification according to the display magnification keeps
        // the physical magnification behavior the same regardless of the display resolution.
        4 / _view.RenderScaling;

    /// <summary>
    /// Without acceleration, and always on iOS, the raw touchpad sensitivity is used. Otherwise it
    /// is divided by RenderScaling, so that denser screens move the pointer less per physical
    /// pixel.
    /// </summary>
    internal double SteerGain(bool mayAccelerate)
    {
        if (!mayAccelerate || !UseMouseAcceleration || OperatingSystem.IsIOS())
        {
            return _view.TouchpadSensitivity;
        }

        return _view.TouchpadSensitivity / _view.RenderScaling;
    }

    private double CoastGain
    {
        get
        {
            if (OperatingSystem.IsAndroid())
            {
                return _view.TouchpadSensitivity / _view.RenderScaling;
            }

            // Outside Android the gain is divided by RenderScaling twice. At scaling 3 the coast
            // therefore moves one ninth as far as the raw sensitivity.
            return _view.TouchpadSensitivity / (_view.RenderScaling * _view.RenderScaling);
        }
    }

    private double CoastStopThresholdSquared =>
        OperatingSystem.IsAndroid()
            ? 10000 / _view.RenderScaling
            : _view.RenderScaling * 5000;

    /// <summary>
    /// The edge margin shrinks while the soft keyboard or an external panel takes space at the
    /// bottom. With the defaults it drops from 72 to 36, leaving more room for the smaller visible
    /// area.
    /// </summary>
    private double EffectiveCursorViewMargin =>
        _view.BottomInset <= 0 && ExternalBottomInset <= 0
            ? CursorViewMargin
            : Math.Min(KeyboardCursorViewMargin, CursorViewMargin);

#pragma warning disable ASPAVLN5003 // forwards one frame event through registry-selected feature instances
    internal void OnPresentTick()
    {
        // The order matters. Coasting moves the pointer first, then the edge nudge applies, and
        // the scroll adjustment last sees the final position for this frame.
        AdvancePointerCoast();
        AdvanceCursorTowardBounds();
        KeepCursorInView();
    }
#pragma warning restore ASPAVLN5003

#pragma warning disable ASPAVLN5003 // forwards present-loop shutdown to the registered implementation
    /// <summary>Stops pointer coast with the frame loop on every platform.</summary>
    internal void OnPresentLoopStopped() => StopPointerCoast();
#pragma warning restore ASPAVLN5003

#pragma warning disable ASPAVLN5003 // forwards overlay relayout to the registered implementation
    /// <summary>Refreshes the overlay without waiting for a pointer event.</summary>
    internal void OnDisplayLayoutUpdated() => UpdatePointerOverlay();
#pragma warning restore ASPAVLN5003

    internal void OnSessionReset() => ClearRemotePointerSprite();

#pragma warning disable ASPAVLN5003 // public overlay request adapter around the registered feature implementation
    internal void InvalidatePointer() => UpdatePointerOverlay();
#pragma warning restore ASPAVLN5003

    /// <summary>
    /// Records cursor velocity in session-control coordinates.
    /// </summary>
#pragma warning disable ASPAVLN5005 // record iteration; cyclomatic 12 > 10 is visitor noise here
    internal void SampleSteerVelocity(Point inControl)
    {
        // Sampling uses the monotonic Stopwatch clock, so wall-clock changes cannot produce
        // negative or huge intervals.
        long now = Stopwatch.GetTimestamp();
        // A pause resets the window: stale samples must not skew the first lift-off estimate.
        double sinceLastSample = (now - _lastCursorSampleTicks) / (double)Stopwatch.Frequency;
        _lastCursorSampleTicks = now;
        // The first call after construction also lands here, because _lastCursorSampleTicks starts
        // at zero and the gap looks enormous.
        if (sinceLastSample > 0.1)
        {
            _velocitySampleCount = 0;
            _cursorVelocity = default;
        }

        // The samples form a ring of eight: the count keeps growing and the modulo picks the slot,
        // so the newest sample always overwrites the oldest.
        _velocitySamples[_velocitySampleCount % _velocitySamples.Length] = (now, inControl);
        _velocitySampleCount++;

        (long Ticks, Point Point)? oldest = null;
        int available = Math.Min(_velocitySampleCount, _velocitySamples.Length);
        // Walks back from newest to oldest and stops at the first sample older than 0.1 s. The
        // last one accepted is the oldest sample inside that window and is the base of the
        // estimate.
        for (int age = 1; age <= available; age++)
        {
            // age starts at 1, so the first sample read is the one just written. With only that
            // sample, elapsed is zero and the 0.008 s guard below returns.
            var sample = _velocitySamples[(_velocitySampleCount - age) % _velocitySamples.Length];
            if ((now - sample.Ticks) / (double)Stopwatch.Frequency > 0.1)
            {
                break;
            }

            oldest = sample;
        }

        if (oldest is not { } reference)
        {
            return;
        }

        double elapsed = (now - reference.Ticks) / (double)Stopwatch.Frequency;
        if (elapsed < 0.008)
        {
            // Below the platform pointer sample floor the division would turn
            // sampling jitter into an enormous estimate.
            return;
        }

        var delta = inControl - reference.Point;
        // The velocity is in control units per second. For example, a move of 20 units over 0.05 s
        // gives 400 units/s. The previous velocity is kept when no estimate can be made.
        _cursorVelocity = new Vector(delta.X / elapsed, delta.Y / elapsed);
    }
#pragma warning restore ASPAVLN5005

    /// <summary>
    /// Lifts the coast continuation off the position where the finger left.
    /// </summary>
    internal void OnSteerReleased()
    {
        // StopPointerCoast clears _cursorVelocity while a coast is running, so the lift-off
        // velocity is captured before the call and restored afterwards.
        var lift = _cursorVelocity;
        StopPointerCoast();

        if (!UseMouseAcceleration || lift == default)
        {
            return;
        }

        _cursorVelocity = lift;
        _lastCoastAdvanceTicks = Stopwatch.GetTimestamp();
        // Clearing the samples makes the next drag start a fresh window, so release-time samples
        // do not bleed into it.
        _velocitySampleCount = 0;
        _cursorCoasting = true;
    }

    internal void StopPointerCoast()
    {
        if (!_cursorCoasting)
        {
            return;
        }

        _cursorCoasting = false;
        _cursorVelocity = default;
    }

    private void AdvancePointerCoast()
    {
        if (!_cursorCoasting)
        {
            return;
        }

        long now = Stopwatch.GetTimestamp();
        double deltaSeconds = (now - _lastCoastAdvanceTicks) / (double)Stopwatch.Frequency;
        _lastCoastAdvanceTicks = now;
        // The timestamp has already been moved forward, so a long gap skips a single frame and the
        // coast resumes from the new reference. It is not stopped.
        if (deltaSeconds is <= 0 or > 0.25)
        {
            // Nothing to continue: the reference must be re-established. Without this
            // a session that stalled for a while would jump by the whole elapsed time on
            // the next frame.
            return;
        }

        var renderer = _view.Renderer;
        if (renderer is null || renderer.Width <= 0 || renderer.Height <= 0 || !_view.HasSession ||
            _view.InputSuppressed)
        {
            StopPointerCoast();
            return;
        }

        // The coast ends once the speed falls below the threshold. On Android at RenderScaling 2,
        // the threshold is 10000 / 2 = 5000 squared, about 71 units/s.
        if (_cursorVelocity.X * _cursorVelocity.X + _cursorVelocity.Y * _cursorVelocity.Y < CoastStopThresholdSquared)
        {
            StopPointerCoast();
            return;
        }

        // The decay is expressed per second, so it is invariant against any difference in frame rate.
        double remaining =
            Math.Pow(Math.Clamp(MouseAccelerationSpeed / 5000d, 0.0001, 0.9999), deltaSeconds);
        _cursorVelocity = new Vector(_cursorVelocity.X * remaining, _cursorVelocity.Y * remaining);

        double displayWidth = _view.DisplayImage.Bounds.Width;
        double displayHeight = _view.DisplayImage.Bounds.Height;
        if (displayWidth <= 0 || displayHeight <= 0)
        {
            StopPointerCoast();
            return;
        }

        double gain = CoastGain;
        // renderer.Width / displayWidth converts control units into remote framebuffer pixels. For
        // example, a 1920-wide framebuffer shown 960 units wide makes each unit 2 remote pixels,
        // before CoastGain is applied.
        double deltaX = _cursorVelocity.X * deltaSeconds * (renderer.Width / displayWidth) * gain;
        double deltaY = _cursorVelocity.Y * deltaSeconds * (renderer.Height / displayHeight) * gain;
        // The pointer position is rounded to whole remote pixels each frame, and the fractional
        // remainder is not carried over. A very slow coast may therefore stall before the
        // threshold stops it.
        _view.MoveRemotePointer(
            (int)Math.Round(_view.RemotePointerX + deltaX),
            (int)Math.Round(_view.RemotePointerY + deltaY));
    }

    /// <summary>
    /// While a touchpad drag holds the pointer inside the edge margin, the pointer is nudged by one
    /// remote pixel per axis per frame toward the outside edge.
    /// </summary>
    private void AdvanceCursorTowardBounds()
    {
        if (!MoveCursorTowardSessionBounds || !_view.IsTouchDragging ||
            _view.TouchMode != SessionTouchMode.Touchpad || !_view.HasSession || _view.InputSuppressed ||
            _view.Renderer is not { Width: > 0, Height: > 0 } renderer || !_view.HasRemotePointer)
        {
            return;
        }

        double displayWidth = _view.DisplayImage.Bounds.Width;
        double displayHeight = _view.DisplayImage.Bounds.Height;
        if (displayWidth <= 0 || displayHeight <= 0)
        {
            return;
        }

        Image image = _view.DisplayImage;
        if (image.TranslatePoint(default, _view) is not { } imageOrigin)
        {
            return;
        }

        int remoteX = _view.RemotePointerX;
        int remoteY = _view.RemotePointerY;
        // This maps the remote pointer into view coordinates: image origin + remote position ×
        // displayed/remote scale.
        double viewX = imageOrigin.X + remoteX * (displayWidth / renderer.Width);
        double viewY = imageOrigin.Y + remoteY * (displayHeight / renderer.Height);
        double safeMargin = EffectiveCursorViewMargin;
        // The margin is capped at half the visible size, so the lower and upper bounds cannot
        // cross on a small or keyboard-shrunk viewport.
        double minimumX = Math.Min(safeMargin, _view.VisibleViewportWidth / 2);
        double minimumY = Math.Min(safeMargin, _view.VisibleViewportHeight / 2);
        int nextRemoteX = remoteX;
        int nextRemoteY = remoteY;
        if (viewX < minimumX)
        {
            nextRemoteX--;
        }
        else if (viewX > _view.VisibleViewportWidth - minimumX)
        {
            nextRemoteX++;
        }

        if (viewY < minimumY)
        {
            nextRemoteY--;
        }
        else if (viewY > _view.VisibleViewportHeight - minimumY)
        {
            nextRemoteY++;
        }

        _view.MoveRemotePointer(nextRemoteX, nextRemoteY);
    }

    /// <summary>
    /// Scrolls the display so the remote pointer stays inside the margin-inset visible area. The
    /// pointer itself is not moved.
    /// </summary>
    private void KeepCursorInView()
    {
        if (_view.TouchMode != SessionTouchMode.Touchpad || !_view.HasSession ||
            _view.Renderer is not { Width: > 0, Height: > 0 } renderer || !_view.HasRemotePointer)
        {
            return;
        }

        double displayWidth = _view.DisplayImage.Bounds.Width;
        double displayHeight = _view.DisplayImage.Bounds.Height;
        if (displayWidth <= 0 || displayHeight <= 0)
        {
            return;
        }

        Image image = _view.DisplayImage;
        if (image.TranslatePoint(default, _view) is not { } imageOrigin)
        {
            return;
        }

        double viewX = imageOrigin.X + _view.RemotePointerX * (displayWidth / renderer.Width);
        double viewY = imageOrigin.Y + _view.RemotePointerY * (displayHeight / renderer.Height);
        double safeMargin = EffectiveCursorViewMargin;
        double minimumX = Math.Min(safeMargin, _view.VisibleViewportWidth / 2);
        double minimumY = Math.Min(safeMargin, _view.VisibleViewportHeight / 2);
        // Math.Clamp throws when min > max. Math.Max keeps the upper bound at least the lower one
        // when the viewport is narrower than twice the margin.
        double targetViewX = Math.Clamp(viewX, minimumX, Math.Max(minimumX, _view.VisibleViewportWidth - minimumX));
        double targetViewY = Math.Clamp(viewY, minimumY, Math.Max(minimumY, _view.VisibleViewportHeight - minimumY));
        // Sub-half-unit differences are ignored, so rounding does not trigger a scroll on every
        // frame.
        if (Math.Abs(viewX - targetViewX) < 0.5 && Math.Abs(viewY - targetViewY) < 0.5)
        {
            return;
        }

        var extent = new Vector(
            Math.Max(0, _view.DisplayScrollViewer.Extent.Width - _view.DisplayScrollViewer.Viewport.Width),
            Math.Max(0, _view.DisplayScrollViewer.Extent.Height - _view.DisplayScrollViewer.Viewport.Height));
        // The offset shifts by exactly the overshoot, clamped to the scrollable range. At an edge
        // of the content this may leave the pointer partly outside the margin.
        var target = new Vector(
            Math.Clamp(_view.DisplayScrollViewer.Offset.X + (viewX - targetViewX), 0, extent.X),
            Math.Clamp(_view.DisplayScrollViewer.Offset.Y + (viewY - targetViewY), 0, extent.Y));
        // When the clamp leaves the offset unchanged, setting it is skipped, which avoids a
        // ScrollChanged and overlay refresh on every frame.
        if (Math.Abs(target.X - _view.DisplayScrollViewer.Offset.X) < 0.5 &&
            Math.Abs(target.Y - _view.DisplayScrollViewer.Offset.Y) < 0.5)
        {
            return;
        }

        _view.DisplayScrollViewer.Offset = target;
    }

    /// <summary>
    /// Whether to use local pointer input instead of gestures.
    /// On Android, HID/pointer devices keep the host cursor hidden and the
    /// embedded conventional pointer is rendered by the session overlay.
    /// </summary>
    public bool IsUsingMouse { get; private set; }

    public event EventHandler<bool>? UsingMouseChanged;

    /// <summary>
    /// Whether to keep the input focused on the conventional pointer path
    /// (even if the pointer is not hovering).
    /// Used when locking within a capture area where the pointer crosses an empty area.
    /// </summary>
    public bool IsPointerCaptured
    {
        get => field;
        set
        {
            if (field == value)
            {
                return;
            }

            field = value;
            if (value)
            {
                SetUsingMouse(true);
            }

            UpdatePointerOverlay();
        }
    }

    /// <summary>
    /// Injects the mouse movement as a relative input to the remote pointer.
    /// </summary>
    /// <param name="deltaX">X movement in local physical pixels</param>
    /// <param name="deltaY">Y movement in local physical pixels</param>
    public void InjectRelativePointerMove(double deltaX, double deltaY)
    {
        if (!_view.HasSession || _view.Renderer is null ||
            _view.Renderer.Width <= 0 || _view.Renderer.Height <= 0 || _view.InputSuppressed)
        {
            return;
        }

        SetUsingMouse(true);

        // Convert the local physical pixel movement amount to the remote framebuffer coordinate space.
        double scaleX = _view.CurrentDisplayedScale();
        double scaleY = _view.CurrentDisplayedScaleVertical();
        if (scaleX <= 0 || scaleY <= 0)
        {
            return;
        }

        SeedInjectedPointer();

        // The accumulator stays in double, so sub-pixel deltas add up across calls instead of
        // being lost to rounding. It is clamped to the last valid pixel, Width - 1.
        _injectedPointerX = Math.Clamp(_injectedPointerX + (deltaX / scaleX), 0, _view.Renderer.Width - 1);
        _injectedPointerY = Math.Clamp(_injectedPointerY + (deltaY / scaleY), 0, _view.Renderer.Height - 1);
        _view.MoveRemotePointer((int)Math.Round(_injectedPointerX), (int)Math.Round(_injectedPointerY));
    }

    /// <summary>
    /// Injects a click or button transition triggered by a conventional pointing device.
    /// </summary>
    /// <param name="button">Virtual button</param>
    /// <param name="isDown">true if pressed, false if not</param>
    public void InjectPointerButton(SessionPointerButton button, bool isDown)
    {
        if (!_view.HasSession || _view.InputSuppressed)
        {
            return;
        }

        SetUsingMouse(true);

        // The cursor is seeded before the button transition is sent, so the click lands at a
        // defined remote position.
        _view.SeedCursorForClick();
        SeedInjectedPointer();
        _view.UpdateMouseButton((int)button, isDown);
    }

    /// <summary>
    /// Injects wheel input received from a conventional pointing device.
    /// </summary>
    /// <param name="horizontalSteps">Horizontal scroll amount (positive goes right)</param>
    /// <param name="verticalSteps">Vertical scroll amount (positive scrolls upward)</param>
    public void InjectPointerWheel(double horizontalSteps, double verticalSteps)
    {
        if (!_view.HasSession || _view.InputSuppressed)
        {
            return;
        }

        // Both axes are flipped together, so inversion applies to horizontal and vertical wheel
        // input alike.
        if (_view.InvertScrollDirection)
        {
            horizontalSteps = -horizontalSteps;
            verticalSteps = -verticalSteps;
        }

        _view.SendPointerWheel(horizontalSteps, verticalSteps);
    }

    private void MarkPointerSource(PointerType type)
    {
        // Pen and other pointer types leave the current mode unchanged. Only touch and mouse
        // switch it.
        if (type == PointerType.Touch)
        {
            SetUsingMouse(false);
            return;
        }

        if (type == PointerType.Mouse)
        {
            SetUsingMouse(true);
        }
    }

    private void SetUsingMouse(bool usingMouse)
    {
        // Repeated pointer events of the same type do not refresh the overlay or raise the event
        // again.
        if (IsUsingMouse == usingMouse)
        {
            return;
        }

        IsUsingMouse = usingMouse;
        UpdatePointerOverlay();
        UsingMouseChanged?.Invoke(this, usingMouse);
    }

    private void SeedInjectedPointer()
    {
        // The accumulator starts at -1, which never matches a real pointer position, so the first
        // injection always resyncs from the remote pointer.
        _view.SeedCursorIfUnset();
        // Resync when the remote pointer was moved by another path since the last injection.
        if ((int)Math.Round(_injectedPointerX) != _view.RemotePointerX ||
            (int)Math.Round(_injectedPointerY) != _view.RemotePointerY)
        {
            _injectedPointerX = _view.RemotePointerX;
            _injectedPointerY = _view.RemotePointerY;
        }
    }

    /// <summary>
    /// Whether to show the remote pointer in touch mode.
    /// </summary>
    public bool ShowPointerInTouchMode
    {
        get;
        set
        {
            field = value;
            UpdatePointerOverlay();
        }
    }

    public SessionPointerSizeMode PointerSizeMode
    {
        get;
        set
        {
            field = value;
            UpdatePointerOverlay();
        }
    }

    /// <summary>True when the remote cursor sprite looks like a text caret (I-beam).</summary>
    public bool IsRemotePointerTextCursor { get; private set; }

    /// <summary>Raised when <see cref="IsRemotePointerTextCursor"/> changes.</summary>
    public event EventHandler<bool>? RemotePointerTextCursorChanged;

    /// <summary>
    /// The built-in pointer is built lazily, on the first draw with no remote sprite, and is then
    /// cached.
    /// </summary>
    private PointerSprite EffectivePointerSprite => _remoteSprite
                                                    ?? _defaultSprite
                                                    ?? (_defaultSprite = BuildBuiltInPointer());

    /// <summary>
    /// Overlay with the remote cursor shape.
    /// </summary>
    /// <param name="width">Sprite width on the remote desktop, in pixels</param>
    /// <param name="height">Sprite height on the remote desktop, in pixels</param>
    /// <param name="hotspotX">Hotspot X coordinate in the sprite</param>
    /// <param name="hotspotY">Hotspot Y coordinate in the sprite</param>
    /// <param name="rgba">Non-premultiplied RGBA in row-major order from top left</param>
    public void SetRemotePointerSprite(int width, int height, int hotspotX, int hotspotY, byte[] rgba)
    {
        var sprite = TryBuildSprite(width, height, hotspotX, hotspotY, rgba);
        // An unusable remote sprite falls back to the default pointer, and no stale shape is left
        // on screen.
        if (sprite is null)
        {
            ClearRemotePointerSprite();
            return;
        }

        // The old sprite is retired before the field is replaced, while the overlay may still
        // reference its bitmap.
        RetireSprite(_remoteSprite);
        _remoteSprite = sprite;
        SetTextCursor(IsTextCursorPattern(rgba, width, height));
        UpdatePointerOverlay();
    }

    /// <summary>
    /// Notification of remote pointer coordinates.
    /// The position of the overlay is updated later according to the size of renderer.Width/Height and the DisplayImage size.
    /// </summary>
    /// <param name="x">X coordinate of remote framebuffer</param>
    /// <param name="y">Y coordinate of remote framebuffer</param>
    public void SetRemotePointerPosition(int x, int y)
    {
        _view.TrackRemotePointer(x, y);
    }

    /// <summary>
    /// Returns to the built-in default sprite when the remote pointer sprite is cancelled.
    /// </summary>
    public void ClearRemotePointerSprite()
    {
        RetireSprite(_remoteSprite);
        _remoteSprite = null;
        SetTextCursor(false);
        UpdatePointerOverlay();
    }

    /// <summary>Injects the platform pointer sprite, e.g. a frame-perfect bitmap cursor.</summary>
    public void SetDefaultPointerSprite(int width, int height, int hotspotX, int hotspotY, byte[] rgba)
    {
        var sprite = TryBuildSprite(width, height, hotspotX, hotspotY, rgba);
        if (sprite is null)
        {
            return;
        }

        // An invalid platform sprite is ignored, and the previous default stays in use.
        RetireSprite(_defaultSprite);
        _defaultSprite = sprite;
        UpdatePointerOverlay();
    }

    /// <summary>
    /// Injected from SessionViewBase.BuildVisualTree. By hiding the standard scroll and showing the
    /// overlay, the event routing of the viewer is unchanged and the overlay position is determined
    /// only from the Bounds of the DisplayImage.
    /// </summary>
    internal Control BuildVisualTree()
    {
        var scrollViewer = _view.DisplayScrollViewer;
        scrollViewer.TemplateApplied += (_, e) =>
        {
            // The scroll gesture recognizers are removed, so touch drags reach the viewer instead
            // of panning the scroll viewer.
            if (e.NameScope.Find("PART_ContentPresenter") is ScrollContentPresenter content)
            {
                // The recognizers are copied with ToList first, because removing from the
                // collection while enumerating it would fail.
                foreach (var recognizer in content.GestureRecognizers.OfType<ScrollGestureRecognizer>().ToList())
                {
                    content.GestureRecognizers.Remove(recognizer);
                }
            }
        };
        // The overlay is positioned in view coordinates, so every scroll must reposition it.
        scrollViewer.ScrollChanged += (_, _) => UpdatePointerOverlay();

        _pointerTranslate = new TranslateTransform();
        _pointerImage = new Image
        {
            IsVisible = false,
            Stretch = Stretch.Fill,
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Top,
            RenderTransform = _pointerTranslate
        };

        // The layer is not hit-test visible, so the pointer image never intercepts input. Clipping
        // keeps a sprite near the edge from drawing outside the view.
        _pointerLayer = new Panel { IsHitTestVisible = false, ClipToBounds = true };
        _pointerLayer.Children.Add(_pointerImage);

        return new Panel { Children = { scrollViewer, _pointerLayer } };
    }

    private void RetireSprite(PointerSprite? sprite)
    {
        if (sprite is null)
        {
            return;
        }

        // Drop the displayed source before the bitmap is retired, so the
        // overlay never paints recycled pixel data between the two calls.
        if (_pointerImage is not null && ReferenceEquals(_pointerImage.Source, sprite.Bitmap))
        {
            _pointerImage.Source = null;
        }

        AvaloniaRenderer.RetireBitmap(sprite.Bitmap);
    }

    private void SetTextCursor(bool isTextCursor)
    {
        if (IsRemotePointerTextCursor == isTextCursor)
        {
            return;
        }

        IsRemotePointerTextCursor = isTextCursor;
        RemotePointerTextCursorChanged?.Invoke(this, isTextCursor);
    }

    /// <summary>
    /// An I-beam text caret is a slim glyph whose opaque pixels sit mostly in the
    /// middle columns and which covers at least half of its rows.
    /// </summary>
#pragma warning disable ASPAVLN5005
    internal static bool IsTextCursorPattern(byte[] rgba, int width, int height)
    {
        // This uses the same size rule as TryBuildSprite, so the alpha read at offset 3 of each
        // pixel never runs past the buffer.
        int required = width * height * 4;
        if (width < 4 || height < 4 || rgba.Length < required)
        {
            return false;
        }

        int opaque = 0;
        int opaqueRows = 0;
        var columnCount = new int[width];
        for (int y = 0; y < height; y++)
        {
            bool rowHit = false;
            for (int x = 0; x < width; x++)
            {
                if (rgba[(y * width + x) * 4 + 3] > 128)
                {
                    opaque++;
                    columnCount[x]++;
                    rowHit = true;
                }
            }

            if (rowHit)
            {
                opaqueRows++;
            }
        }

        if (opaque == 0)
        {
            return false;
        }

        // Slim glyph relative to its bounding box.
        bool slim = (float)opaque / (width * height) < 0.1f;

        // Dominant vertical band: most opaque pixels live in the middle half of the columns.
        int middleStart = width / 4;
        int middleEnd = width * 3 / 4;
        int middle = 0;
        for (int x = middleStart; x < middleEnd; x++)
        {
            middle += columnCount[x];
        }

        bool dominantBand = (float)middle / opaque > 0.7f;

        // Tall glyph: at least half of the rows hold opaque pixels.
        bool crossbarCaps = (float)opaqueRows / height >= 0.5f;

        return slim && dominantBand && crossbarCaps;
    }
#pragma warning restore ASPAVLN5005
    private static PointerSprite? TryBuildSprite(int width, int height, int hotspotX, int hotspotY, byte[] rgba)
    {
        int required = width * height * 4;
        // Zero or negative sizes and short buffers give null, and callers then keep or clear the
        // current sprite.
        if (width <= 0 || height <= 0 || rgba.Length < required)
        {
            return null;
        }

        try
        {
            var bitmap = PointerSprites.CreateBitmap(width, height, rgba);
            return new PointerSprite(bitmap, width, height,
                Math.Clamp(hotspotX, 0, width - 1),
                Math.Clamp(hotspotY, 0, height - 1));
        }
        catch
        {
            return null;
        }
    }

    private void UpdatePointerOverlay()
    {
        if (_pointerImage is null)
        {
            return;
        }

        // The pointer is drawn in touchpad mode, when touch mode asks for it, with a mouse, or
        // under capture. In every case a session, a sized renderer and a known remote pointer are
        // required.
        var sprite = (_view.TouchMode == SessionTouchMode.Touchpad ||
                      ShowPointerInTouchMode ||
                      IsUsingMouse ||
                      IsPointerCaptured) &&
                     _view.HasSession &&
                     _view.Renderer is { Width: > 0, Height: > 0 } &&
                     _view.HasRemotePointer
            ? EffectivePointerSprite
            : null;

        if (sprite is null)
        {
            _pointerImage.IsVisible = false;
            return;
        }

        // The source is reassigned only when the bitmap changes, which avoids needless
        // invalidation on every position update.
        if (!ReferenceEquals(_pointerImage.Source, sprite.Bitmap))
        {
            _pointerImage.Source = sprite.Bitmap;
        }

        double displayWidth = _view.DisplayImage.Bounds.Width;
        double displayHeight = _view.DisplayImage.Bounds.Height;
        if (displayWidth <= 0 || displayHeight <= 0)
        {
            _pointerImage.IsVisible = false;
            return;
        }

        Image image = _view.DisplayImage;
        if (image.TranslatePoint(default, _view) is not { } imageOrigin)
        {
            _pointerImage.IsVisible = false;
            return;
        }

        double scaleX = displayWidth / _view.Renderer!.Width;
        double scaleY = displayHeight / _view.Renderer.Height;
        double multiplier = PointerSizeMultiplier(scaleX);
        double size = sprite.Width * multiplier;
        double verticalSize = sprite.Height * multiplier;
        if (_pointerImage.Width != size || _pointerImage.Height != verticalSize)
        {
            _pointerImage.Width = size;
            _pointerImage.Height = verticalSize;
        }

        // The hotspot is in sprite pixels, so it is scaled with the displayed pointer size.
        if (_pointerTranslate is not null)
        {
            // The position is origin + remote × scale − hotspot × multiplier. With origin 0,
            // remote 100, scale 0.5, hotspot 4 and multiplier 2, this gives 50 − 8 = 42.
            _pointerTranslate.X = imageOrigin.X + (_view.RemotePointerX * scaleX) - (sprite.HotspotX * multiplier);
            _pointerTranslate.Y = imageOrigin.Y + (_view.RemotePointerY * scaleY) - (sprite.HotspotY * multiplier);
        }

        _pointerImage.IsVisible = true;
    }

    private double PointerSizeMultiplier(double scale)
    {
        double renderScaling = _view.RenderScaling;
        // At RenderScaling 2 this is 2 / 1.35² ≈ 1.10. The default mode then uses 1.10 / 2 ≈ 0.55,
        // independent of zoom.
        double sensitivityCompensation = renderScaling * (1 / Math.Pow(1.35, renderScaling));
        return PointerSizeMode switch
        {
            SessionPointerSizeMode.UseRemote => scale,
            SessionPointerSizeMode.ResizeWhenZooming => scale * sensitivityCompensation,
            _ => sensitivityCompensation / renderScaling
        };
    }

    private static PointerSprite BuildBuiltInPointer()
    {
        // Every non-Android platform uses the Apple asset.
        string asset = OperatingSystem.IsAndroid() ? AndroidPointerAsset : ApplePointerAsset;
        if (TryLoadPointerAsset(asset) is { } loaded)
        {
            return loaded;
        }

        return BuildFallbackPointer();
    }

    private static PointerSprite? TryLoadPointerAsset(string uri)
    {
        try
        {
            using var stream = AssetLoader.Open(new Uri(uri), null);
            var bitmap = new Bitmap(stream);
            // Packaged assets are assumed to have their hotspot at the top-left pixel.
            return new PointerSprite(bitmap, bitmap.PixelSize.Width, bitmap.PixelSize.Height, 0, 0);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Width is the longest row. Spaces and padding stay as zero bytes, which makes them fully
    /// transparent.
    /// </summary>
    private static PointerSprite BuildFallbackPointer()
    {
        int height = FallbackPointerRows.Length;
        int width = 0;
        foreach (string row in FallbackPointerRows)
        {
            width = Math.Max(width, row.Length);
        }

        var pixels = new byte[width * height * 4];
        for (int y = 0; y < height; y++)
        {
            string row = FallbackPointerRows[y];
            for (int x = 0; x < width; x++)
            {
                char ch = x < row.Length ? row[x] : ' ';
                if (ch == ' ')
                {
                    continue;
                }

                int i = (y * width + x) * 4;
                byte c = ch == '.' ? (byte)255 : (byte)0;
                pixels[i] = c;
                pixels[i + 1] = c;
                pixels[i + 2] = c;
                pixels[i + 3] = 255;
            }
        }

        return new PointerSprite(PointerSprites.CreateBitmap(width, height, pixels), width, height, 0, 0);
    }

    /// <summary>
    /// Track the soft keyboard appearance to reserve a margin at the bottom of SessionView and leave the view aligned to the input focus.
    /// </summary>
    public bool ReserveSpaceForSoftKeyboard
    {
        get => field;
        set
        {
            field = value;
            RefreshBottomInset();
        }
    } = true;

    /// <summary>
    /// An optional margin the app adds to keep the accessories above the input bar beyond the soft keyboard.
    /// </summary>
    public double AdditionalBottomInset
    {
        get => field;
        set
        {
            field = Math.Max(0, value);
            RefreshBottomInset();
        }
    }

    /// <summary>
    /// Session-scoped layout-only space below the live image, such as the app's
    /// native keyboard panel. It does not request IME reservation.
    /// </summary>
    public double ExternalBottomInset
    {
        get => field;
        set
        {
            double sanitized = Math.Max(0, value);
            // Values are clamped to zero or more, and changes under half a unit are dropped to
            // avoid relayout churn.
            if (Math.Abs(field - sanitized) < 0.5)
            {
                return;
            }

            field = sanitized;
            RefreshBottomInset();
        }
    }

    /// <summary>The session portion of the current bottom alignment margin.</summary>
    public double BottomInset => _view.BottomInset;

    /// <summary>Notifies code-behind behavior that needs the current bottom alignment margin.</summary>
    public event EventHandler<double>? BottomInsetChanged;

    /// <summary>Notifies when the soft keyboard becomes visible or hidden.</summary>
    public event EventHandler<bool>? SoftKeyboardPaneStateChanged;

    private IInputPane? _inputPane;
    private double _softKeyboardOverlap;

    private void AttachInputPane()
    {
        var pane = TopLevel.GetTopLevel(_view)?.InputPane;
        if (ReferenceEquals(pane, _inputPane))
        {
            return;
        }

        // Any previous pane is unsubscribed first, so events from an old top level stop driving
        // the inset.
        DetachInputPane();
        if (pane is null)
        {
            return;
        }

        _inputPane = pane;
        pane.StateChanged += OnInputPaneStateChanged;
        // This picks up a keyboard that is already open at attach time, because StateChanged only
        // reports later changes.
        SetSoftKeyboardOverlap(pane.State == InputPaneState.Open ? pane.OccludedRect : default);
    }

    private void DetachInputPane()
    {
        if (_inputPane is null)
        {
            return;
        }

        _inputPane.StateChanged -= OnInputPaneStateChanged;
        _inputPane = null;
        SetSoftKeyboardOverlap(default);
    }

    private void OnInputPaneStateChanged(object? sender, InputPaneStateEventArgs e)
    {
        // The end rectangle is used, so the inset matches the keyboard's final position rather
        // than its starting frame.
        SetSoftKeyboardOverlap(e.NewState == InputPaneState.Open ? e.EndRect : default);
        SoftKeyboardPaneStateChanged?.Invoke(this, e.NewState == InputPaneState.Open);
    }

    private void SetSoftKeyboardOverlap(Rect pane)
    {
        double overlap = MeasurePaneOverlap(pane);
        // Changes under half a unit are ignored, which stops layout feedback from refreshing the
        // inset repeatedly.
        if (Math.Abs(overlap - _softKeyboardOverlap) < 0.5)
        {
            return;
        }

        _softKeyboardOverlap = overlap;
        RefreshBottomInset();
    }

    private double MeasurePaneOverlap(Rect pane)
    {
        if (pane.Height <= 0 || _view.Bounds.Height <= 0)
        {
            return 0;
        }

        var topLevel = TopLevel.GetTopLevel(_view);
        if (topLevel is null)
        {
            return 0;
        }

        var origin = _view.TranslatePoint(default, topLevel);
        if (origin is null)
        {
            return 0;
        }

        double visibleBottom = origin.Value.Y + _view.Bounds.Height;
        // This is the overlap of the keyboard with the view's bottom in top-level coordinates. A
        // view at 0 with height 800 and a pane at Y 500 gives 300, capped at the view height.
        return Math.Clamp(visibleBottom - pane.Y, 0, _view.Bounds.Height);
    }

    private void RefreshBottomInset()
    {
        double ime = ReserveSpaceForSoftKeyboard ? _softKeyboardOverlap : 0;
        // ExternalBottomInset is not added here, so it only shrinks the cursor margin and does not
        // reserve space for the soft keyboard.
        _view.SetBottomInset(ime + AdditionalBottomInset);
    }

    internal void OnBottomInsetChanged(double inset)
    {
        if (_pointerLayer is not null)
        {
            // The bottom margin keeps the pointer layer, and its clipping, above the keyboard
            // area.
            _pointerLayer.Margin = new Thickness(0, 0, 0, inset);
        }
    }

    private void OnBottomInsetApplied(double inset)
    {
        // Scrolling runs first so the overlay is placed at the final offset. Listeners are
        // notified last, after both are settled.
        KeepCursorInView();
        UpdatePointerOverlay();
        BottomInsetChanged?.Invoke(this, inset);
    }

    private sealed record PointerSprite(Bitmap Bitmap, int Width, int Height, int HotspotX, int HotspotY);
}
