using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteConnections;
using Daldevel.Rdp.Native;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager;

/// <summary>
/// Transparent NSView overlay for multi-monitor RDP. Renders nothing visually; captures all
/// mouse and keyboard events and shows a toolbar (close/pin/title) on hover.
/// When positioned over a secondary monitor of a multi-monitor RDP session, each event is
/// converted from view-local points to full session coordinates (viewport offset + scaling)
/// before being sent to FreeRDP.
/// </summary>
public class MultiMonitorInputView : NSView
{
    /// <summary>
    /// Height of the toolbar strip in points. The hide threshold in MouseMoved and the top offset
    /// in PositionToolbar are both derived from it.
    /// </summary>
    private static readonly nfloat toolbarHeight = 28;
    /// <summary>
    /// Distance in points from the top edge inside which a hover starts the show timer.
    /// </summary>
    private static readonly nfloat topEdgeHotZone = 25;
    private const double HoverDelaySeconds = 1.0;

    private readonly CGRect viewport;
    private readonly IRDPSession session;
    private NSTrackingArea trackingArea;
    private NSView toolbarView;
    private NSButton closeButton;
    private NSButton pinButton;
    private NSTextField titleLabel;
    private NSTimer hoverTimer;
    private bool toolbarPinned;
    private NSTimer initialShowTimer;
    /// <summary>True while the toolbar is shown — drives mouse hit-testing.</summary>
    private bool toolbarVisible;
    /// <summary>Last computed hot-zone state, so MouseMoved only fires on transitions.</summary>
    private bool cursorInHotZone;
    /// <summary>
    /// Makes sure the initial toolbar reveal runs only once, even if the view is moved to another
    /// window later.
    /// </summary>
    private bool initialShowDone;

    /// <summary>Fires (on main thread) when the user clicks the close button. The session
    /// owner should treat this as "user is disconnecting".</summary>
    public Action OnCloseRequested { get; set; }

    /// <summary>
    /// Fires (on main thread) on mouse down on this overlay. The session owner stamps
    /// this as the activated overlay. Mouse-move events do not fire it.
    /// </summary>
    public Action OnWindowFocused { get; set; }

    /// <summary>
    /// When set, keyboard events are forwarded to this view (embedded main view) instead
    /// of SendKeyboardInput directly. Used when this overlay is active — the embedded view
    /// has the keyboard focus chain and the RDPE_KeyDownUp path, so Ctrl+C's text/x companion
    /// synthesis works correctly (native SendKeyboardInput bypasses the chain).
    /// </summary>
    public EmbeddedFreeRDPAPIView KeyboardDelegate { get; set; }

    /// <summary>When set, the toolbar appears on construction and auto-hides after 3 seconds
    /// so the user sees the "Close" button is available, then it fades out.</summary>
    public bool ShowToolbarInitially { get; set; }

    /// <summary>Initial pin state — if true, toolbar stays visible from the start (used
    /// when the dock itself is the host and the user expects the chrome to never go away).</summary>
    public bool StartPinned
    {
        // A setter only, and it may run before or after CreateToolbar. The icon is updated only
        // when the button already exists; the flag is always stored.
        set
        {
            toolbarPinned = value;
            if (pinButton != null)
            {
                if (value)
                {
                    pinButton.Image = NSImage.GetSystemSymbol("pin.circle.fill", null);
                    pinButton.ContentTintColor = NSColor.SystemBlue;
                }
                else
                {
                    pinButton.Image = NSImage.GetSystemSymbol("pin.circle", null);
                    pinButton.ContentTintColor = NSColor.White;
                }
            }
        }
    }

    /// <summary>Label shown after the close and pin buttons. Useful for marking which
    /// monitor (#1, #2, …) this overlay covers in multi-monitor setups.</summary>
    public string MonitorTitle
    {
        set
        {
            // A null title becomes an empty label rather than leaving the previous text in place.
            if (titleLabel != null) titleLabel.StringValue = value ?? string.Empty;
        }
    }

    /// <summary>
    /// Cancel the pending hover-show timer and the initial-show timer. Used by the
    /// session owner when the parent window enters native-fullscreen — those timers
    /// otherwise schedule a toolbar reveal at <c>y=viewport.Height - toolbarHeight - 8</c>
    /// which can land under the macOS fullscreen chrome and intercept clicks meant for
    /// the remote desktop.
    /// </summary>
    public void CancelPendingTimers()
    {
        CancelHoverTimer();
        initialShowTimer?.Invalidate();
        initialShowTimer = null;
    }

    /// <summary>
    /// The frame is the view's own size in points. The viewport is the rectangle this monitor
    /// covers in session pixels. Mouse and wheel positions are mapped from the first to the second.
    /// </summary>
    public MultiMonitorInputView(CGRect frame, CGRect viewport, IRDPSession session)
        : base(frame)
    {
        this.viewport = viewport;
        this.session = session;
        CreateToolbar();
    }
    /// <summary>
    /// These constructors skip CreateToolbar and leave the viewport empty and the session null.
    /// Input then goes nowhere, because every send is null-conditional on session.
    /// </summary>
    public MultiMonitorInputView(NSCoder coder) : base(coder) { }
    public MultiMonitorInputView(NativeHandle handle) : base(handle) { }

    public override void ViewDidMoveToWindow()
    {
        base.ViewDidMoveToWindow();
        // If the initial show is requested and we just got our window, present the
        // toolbar after a brief run-loop tick so the slide-in animation actually runs
        // (a sub-tick ShowToolbar gets coalesced by AppKit and the user misses it).
        if (Window != null && ShowToolbarInitially && !initialShowDone)
        {
            // Set before the deferred block is queued, so a second ViewDidMoveToWindow in the same
            // tick cannot queue a second reveal.
            initialShowDone = true;
            NSRunLoop.Main.BeginInvokeOnMainThread(() =>
            {
                ShowToolbar();
                // The handle is kept so CancelPendingTimers can stop this hide. HideToolbar does
                // nothing while the toolbar is pinned, so a pinned toolbar stays visible.
                initialShowTimer = NSTimer.CreateScheduledTimer(3.0, (t) => HideToolbar());
            });
        }
    }

    public override bool AcceptsFirstResponder() => true;

    public override void UpdateTrackingAreas()
    {
        base.UpdateTrackingAreas();
        // InVisibleRect tracks bounds changes automatically without re-issuing areas.
        const NSTrackingAreaOptions opts =
            NSTrackingAreaOptions.MouseEnteredAndExited |
            NSTrackingAreaOptions.MouseMoved |
            NSTrackingAreaOptions.ActiveAlways |
            NSTrackingAreaOptions.InVisibleRect;
        // The old area is removed before a new one is added, so repeated calls never stack
        // duplicate areas that would deliver each move event twice.
        if (trackingArea != null)
        {
            RemoveTrackingArea(trackingArea);
            trackingArea.Dispose();
        }
        trackingArea = new NSTrackingArea(Bounds, opts, this, null);
        AddTrackingArea(trackingArea);
    }

    public override void MouseDown(NSEvent theEvent)
    {
        // Fires before the toolbar check, so a click on the close or pin button still marks this
        // overlay as the activated one.
        OnWindowFocused?.Invoke();
        // Clicks on the visible toolbar go to AppKit so the buttons receive them. They are never
        // sent to the remote session.
        if (toolbarVisible && IsPointInToolbar(theEvent))
        {
            base.MouseDown(theEvent);
            return;
        }
        // Only left button down and up are filtered by the toolbar check. Right and other buttons
        // always reach the session.
        SendMouseEvent(theEvent, NativeRdp.PTRFLAGS_LBUTTON | NativeRdp.PTRFLAGS_DOWN);
    }

    public override void MouseUp(NSEvent theEvent)
    {
        if (toolbarVisible && IsPointInToolbar(theEvent))
        {
            base.MouseUp(theEvent);
            return;
        }
        SendMouseEvent(theEvent, NativeRdp.PTRFLAGS_LBUTTON);
    }

    public override void RightMouseDown(NSEvent theEvent)
        => SendMouseEvent(theEvent, NativeRdp.PTRFLAGS_RBUTTON | NativeRdp.PTRFLAGS_DOWN);

    public override void RightMouseUp(NSEvent theEvent)
        => SendMouseEvent(theEvent, NativeRdp.PTRFLAGS_RBUTTON);

    public override void OtherMouseDown(NSEvent theEvent)
        => SendMouseEvent(theEvent, NativeRdp.PTRFLAGS_MBUTTON | NativeRdp.PTRFLAGS_DOWN);

    public override void OtherMouseUp(NSEvent theEvent)
        => SendMouseEvent(theEvent, NativeRdp.PTRFLAGS_MBUTTON);

    public override void OtherMouseDragged(NSEvent theEvent)
        => SendMouseEvent(theEvent, NativeRdp.PTRFLAGS_MOVE);

    public override void MouseMoved(NSEvent theEvent)
    {
        // Taking key status on hover lets keystrokes reach this overlay without a click first.
        if (Window != null && !Window.IsKeyWindow)
            Window.MakeKeyWindow();

        var localPt = ConvertPointFromView(theEvent.LocationInWindow, null);
        // AppKit's Y axis points up, so the distance from the top is the height minus Y.
        nfloat distFromTop = Bounds.Height - localPt.Y;

        if (distFromTop <= topEdgeHotZone)
        {
            // The timer is started only when the cursor enters the zone. Moves inside the zone
            // would otherwise restart the one-second delay on every event.
            if (!cursorInHotZone)
            {
                cursorInHotZone = true;
                StartHoverTimer();
            }
        }
        else
        {
            if (cursorInHotZone)
            {
                cursorInHotZone = false;
                CancelHoverTimer();
            }
            // The extra 10 points of margin below the toolbar keep it open while the cursor moves
            // down onto its buttons. With the 28-point height, it hides past 38 points from the
            // top.
            if (toolbarVisible && distFromTop > toolbarHeight + 10)
                HideToolbar();
        }

        // The move is always forwarded, even while the cursor is over the toolbar.
        SendMouseEvent(theEvent, NativeRdp.PTRFLAGS_MOVE);
    }

    public override void MouseDragged(NSEvent theEvent)
        => SendMouseEvent(theEvent, NativeRdp.PTRFLAGS_MOVE);

    public override void RightMouseDragged(NSEvent theEvent)
        => SendMouseEvent(theEvent, NativeRdp.PTRFLAGS_MOVE);

    public override void MouseExited(NSEvent theEvent)
    {
        cursorInHotZone = false;
        CancelHoverTimer();
    }

    public override void ScrollWheel(NSEvent theEvent)
    {
        nfloat deltaX = theEvent.DeltaX;
        nfloat deltaY = theEvent.DeltaY;

        int wheelFlags;
        int wheelDelta;

        // Vertical scrolling wins when both axes move. A single event never carries both wheels.
        if (Math.Abs((double)deltaY) > double.Epsilon)
        {
            wheelFlags = NativeRdp.PTRFLAGS_WHEEL;
            // One AppKit delta unit is scaled to 120, the usual wheel notch value. For example,
            // deltaY 1.5 gives 180.
            wheelDelta = (int)(Math.Abs((double)deltaY) * 120);
            if (deltaY < 0)
                wheelFlags |= NativeRdp.PTRFLAGS_WHEEL_NEGATIVE;
        }
        else if (Math.Abs((double)deltaX) > double.Epsilon)
        {
            wheelFlags = NativeRdp.PTRFLAGS_HWHEEL;
            wheelDelta = (int)(Math.Abs((double)deltaX) * 120);
            // The horizontal sign is the reverse of the vertical one. A positive deltaX is sent as
            // negative.
            if (deltaX > 0)
                wheelFlags |= NativeRdp.PTRFLAGS_WHEEL_NEGATIVE;
        }
        else
        {
            return;
        }

        int wheelSteps = wheelDelta;
        if (wheelSteps == 0)
            return;
        // The step value is capped at 0xFF because it must fit the low byte of the flags.
        if (wheelSteps > 0xFF)
            wheelSteps = 0xFF;
        if ((wheelFlags & NativeRdp.PTRFLAGS_WHEEL_NEGATIVE) != 0)
            wheelSteps = 0x100 - wheelSteps;

        var local = ConvertPointFromView(theEvent.LocationInWindow, null);
        // A zero-sized view falls back to a scale of 1, which avoids a division by zero before the
        // first layout.
        nfloat scaleX = Bounds.Width > 0 ? viewport.Width / Bounds.Width : 1;
        nfloat scaleY = Bounds.Height > 0 ? viewport.Height / Bounds.Height : 1;

        int velX = (int)(viewport.X + local.X * scaleX);
        // Y is flipped from bottom-up to top-down before scaling. For example, with view bounds
        // 1000x500, viewport (1920,0,2000,1000) and local point (100,400), the session point is
        // (2120,200).
        int velY = (int)(viewport.Y + (Bounds.Height - local.Y) * scaleY);

        session?.SendMouseInput(wheelFlags | wheelSteps, velX, velY);
    }

    public override void KeyDown(NSEvent theEvent)
    {
        // With a delegate set, key events go through the embedded view's handling. Without one,
        // the raw macOS key code is sent as is.
        if (KeyboardDelegate != null)
            KeyboardDelegate.KeyDown(theEvent);
        else
            session?.SendKeyboardInput(NativeRdp.KBD_FLAGS_DOWN, (uint)theEvent.KeyCode);
    }

    public override void KeyUp(NSEvent theEvent)
    {
        if (KeyboardDelegate != null)
            KeyboardDelegate.KeyUp(theEvent);
        else
            session?.SendKeyboardInput(NativeRdp.KBD_FLAGS_RELEASE, (uint)theEvent.KeyCode);
    }

    /// <summary>
    /// Modifier changes are forwarded only through the delegate. With no delegate, they are
    /// dropped.
    /// </summary>
    public override void FlagsChanged(NSEvent theEvent)
    {
        if (KeyboardDelegate != null)
            KeyboardDelegate.FlagsChanged(theEvent);
    }

    private void CreateToolbar()
    {
        // The fixed width of 500 must match the width used in PositionToolbar.
        nfloat w = 500;
        toolbarView = new NSView(new CGRect(0, 0, w, toolbarHeight));
        toolbarView.WantsLayer = true;
        toolbarView.Layer.BackgroundColor = NSColor.Black.ColorWithAlphaComponent(0.7f).CGColor;
        toolbarView.Layer.CornerRadius = 6;
        // The toolbar starts both transparent and hidden, so ShowToolbar can fade it in from zero
        // alpha.
        toolbarView.AlphaValue = 0;
        toolbarView.Hidden = true;

        nfloat btnSize = 20;
        nfloat btnY = (toolbarHeight - btnSize) / 2;
        nfloat x = 10;

        closeButton = new NSButton(new CGRect(x, btnY, btnSize, btnSize));
        closeButton.BezelStyle = NSBezelStyle.Circular;
        closeButton.Title = string.Empty;
        closeButton.Image = NSImage.GetSystemSymbol("xmark.circle.fill", null);
        closeButton.ContentTintColor = NSColor.White;
        closeButton.Bordered = false;
        closeButton.ToolTip = "Disconnect";
        closeButton.Activated += (sender, e) => OnCloseRequested?.Invoke();
        toolbarView.AddSubview(closeButton);
        x += btnSize + 6;

        pinButton = new NSButton(new CGRect(x, btnY, btnSize, btnSize));
        pinButton.BezelStyle = NSBezelStyle.Circular;
        pinButton.Title = string.Empty;
        pinButton.Image = NSImage.GetSystemSymbol("pin.circle", null);
        pinButton.ContentTintColor = NSColor.White;
        pinButton.Bordered = false;
        pinButton.ToolTip = "Pin toolbar";
        pinButton.Activated += (sender, e) => TogglePin();
        toolbarView.AddSubview(pinButton);
        x += btnSize + 10;

        nfloat labelH = 18;
        nfloat labelY = (toolbarHeight - labelH) / 2;
        // The label fills the rest of the 500-point bar after the two buttons, less a 10-point
        // right margin.
        titleLabel = new NSTextField(new CGRect(x, labelY, w - x - 10, labelH));
        titleLabel.Editable = false;
        titleLabel.Bordered = false;
        titleLabel.DrawsBackground = false;
        titleLabel.TextColor = NSColor.White;
        titleLabel.Font = NSFont.SystemFontOfSize(12, NSFontWeight.Medium);
        titleLabel.Alignment = NSTextAlignment.Center;
        titleLabel.LineBreakMode = NSLineBreakMode.TruncatingTail;
        titleLabel.StringValue = string.Empty;
        toolbarView.AddSubview(titleLabel);
    }

    private void TogglePin()
    {
        toolbarPinned = !toolbarPinned;
        if (toolbarPinned)
        {
            pinButton.Image = NSImage.GetSystemSymbol("pin.circle.fill", null);
            pinButton.ContentTintColor = NSColor.SystemBlue;
        }
        else
        {
            pinButton.Image = NSImage.GetSystemSymbol("pin.circle", null);
            pinButton.ContentTintColor = NSColor.White;
        }
    }

    private void PositionToolbar()
    {
        if (toolbarView == null) return;
        nfloat w = 500;
        nfloat x = (Bounds.Width - w) / 2;
        // The toolbar sits 8 points below the top edge and is centered horizontally. On a view
        // narrower than 500 points, X goes negative.
        nfloat y = Bounds.Height - toolbarHeight - 8;
        toolbarView.Frame = new CGRect(x, y, w, toolbarHeight);
    }

    private void ShowToolbar()
    {
        // Repeated show requests do nothing, so the subview is not re-added and the fade is not
        // restarted.
        if (toolbarVisible) return;
        toolbarVisible = true;

        // Refresh position so a live Retina<->Standard move (or window resize while
        // hidden) doesn't leave the toolbar parked off-screen when it slides in.
        PositionToolbar();

        // Move toolbar to top of subview stack so it is not occluded by the render view
        toolbarView.RemoveFromSuperview();
        // Re-adding puts the toolbar last in the subview list, which places it above any sibling
        // added after it.
        AddSubview(toolbarView);
        toolbarView.Hidden = false;

        NSAnimationContext.BeginGrouping();
        NSAnimationContext.CurrentContext.Duration = 0.25;
        ((NSView)toolbarView.Animator).AlphaValue = 1.0f;
        NSAnimationContext.EndGrouping();
    }

    private void HideToolbar()
    {
        // A pinned toolbar ignores hide requests, including the initial 3-second auto-hide.
        if (!toolbarVisible || toolbarPinned) return;
        toolbarVisible = false;

        NSAnimationContext.BeginGrouping();
        NSAnimationContext.CurrentContext.Duration = 0.25;
        NSAnimationContext.CurrentContext.CompletionHandler = () =>
        {
            // The toolbar is checked again after the fade. A show that arrives during the fade
            // sets the flag, so the view must not be hidden under it.
            if (!toolbarVisible)
                toolbarView.Hidden = true;
        };
        ((NSView)toolbarView.Animator).AlphaValue = 0;
        NSAnimationContext.EndGrouping();
    }

    private void StartHoverTimer()
    {
        // Any earlier timer is stopped first, so at most one pending show exists.
        CancelHoverTimer();
        hoverTimer = NSTimer.CreateScheduledTimer(HoverDelaySeconds, (t) => ShowToolbar());
    }

    private void CancelHoverTimer()
    {
        hoverTimer?.Invalidate();
        hoverTimer = null;
    }

    private bool IsPointInToolbar(NSEvent theEvent)
    {
        // A hidden toolbar never captures clicks, even during its fade-out.
        if (toolbarView == null || toolbarView.Hidden) return false;
        var p = ConvertPointFromView(theEvent.LocationInWindow, null);
        return toolbarView.Frame.Contains(p);
    }

    private void SendMouseEvent(NSEvent theEvent, int flags)
    {
        var local = ConvertPointFromView(theEvent.LocationInWindow, null);
        nfloat scaleX = Bounds.Width > 0 ? viewport.Width / Bounds.Width : 1;
        nfloat scaleY = Bounds.Height > 0 ? viewport.Height / Bounds.Height : 1;

        // This uses the same mapping as ScrollWheel: the local point is scaled to the viewport, Y
        // is flipped, and the viewport origin is added.
        int velX = (int)(viewport.X + local.X * scaleX);
        int velY = (int)(viewport.Y + (Bounds.Height - local.Y) * scaleY);

        session?.SendMouseInput(flags, velX, velY);
    }
}
