/*
 * Converts scroll and pinch input into PageNavigationRequested events carrying a step of −1 or +1,
 * and into PinchZoomRequested events. In SinglePage and TwoPages modes, HandleScroll gathers
 * deltas until EndScroll judges the whole gesture as a swipe. In other modes, when IsEnabled is
 * set, each delta is checked against the scroll edges using ScrollOffset, ViewportSize and
 * ExtentSize, which the caller must keep current. HandlePinch and EndPinch bracket a pinch. One
 * state field and one accumulated delta are shared by all paths, and Reset clears them.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;

/// <summary>
/// Turns swipe, edge-scroll and pinch gestures into page navigation and zoom requests.
/// </summary>
internal sealed class PdfGestureController
{
    /// <summary>
    /// Distance and overscroll are in the units of the supplied deltas, velocity is in those units
    /// per second, and the pinch threshold is a change in scale ratio.
    /// </summary>
    private const double SwipeVelocityThreshold = 200d;
    private const double SwipeDistanceThreshold = 50d;
    private const double EdgeOverscrollThreshold = 30d;
    private const double PinchScaleThreshold = 0.05;

    private GestureState state;
    private DateTime swipeStartTime;
    private bool edgeArmed;
    private Vector accumulatedDelta;
    private EdgeDirection currentEdge;
    private double lastPinchScale = 1d;

    public event Action<int>? PageNavigationRequested;

    public event Action<double, Point>? PinchZoomRequested;

    public bool IsEnabled { get; set; } = true;

    public Vector ScrollOffset { get; set; }

    public Size ViewportSize { get; set; }

    public Size ExtentSize { get; set; }

    /// <summary>
    /// Returns false only for touch pointers on iOS, Android or Windows; any other pointer type, or
    /// touch on another platform, is reported as supported.
    /// </summary>
    public static bool IsGestureSupported(PointerType pointerType)
    {
        bool isTouch = pointerType == PointerType.Touch;
        if ((OperatingSystem.IsIOS() || OperatingSystem.IsAndroid()) && isTouch)
        {
            return false;
        }
        if (OperatingSystem.IsWindows() && isTouch)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// canNavigate is evaluated only at the moment a navigation would fire, so it can reflect
    /// current state.
    /// </summary>
    public void HandleScroll(ScrollGestureEventArgs e, PdfViewMode viewMode, Func<bool> canNavigate)
    {
        Vector delta = e.Delta;
        if (viewMode == PdfViewMode.SinglePage || viewMode == PdfViewMode.TwoPages)
        {
            // Swipe accumulation does not check IsEnabled; only the edge path does.
            AccumulateSwipe(delta, viewMode, canNavigate);
            return;
        }
        if (IsEnabled)
        {
            HandleEdgeScroll(delta, canNavigate);
        }
    }

    public void EndScroll(PdfViewMode viewMode, Func<bool> canNavigate)
    {
        CompleteSwipe(viewMode, canNavigate);
    }

    public void HandlePinch(PinchEventArgs e)
    {
        // A pinch starts only from Idle, so pinch events that arrive while a swipe is in Scrolling
        // state are dropped until the state returns to Idle.
        if (state == GestureState.Idle)
        {
            state = GestureState.Pinching;
            lastPinchScale = 1d;
        }
        if (state != GestureState.Pinching)
        {
            return;
        }
        double scale = e.Scale;
        // Factors are relative to the last emitted scale: from 1.0, a scale of 1.07 emits 1.07;
        // 1.10 differs by only 0.03 and is skipped; 1.13 emits 1.13/1.07 ≈ 1.056. The emitted
        // factors therefore multiply to the last emitted scale.
        if (Math.Abs(scale - lastPinchScale) >= PinchScaleThreshold)
        {
            double factor = scale / lastPinchScale;
            lastPinchScale = scale;
            PinchZoomRequested?.Invoke(factor, e.ScaleOrigin);
        }
    }

    public void EndPinch(PinchEndedEventArgs e)
    {
        if (state == GestureState.Pinching)
        {
            state = GestureState.Idle;
            lastPinchScale = 1d;
        }
    }

    public void Reset()
    {
        state = GestureState.Idle;
        accumulatedDelta = default;
        edgeArmed = false;
        currentEdge = EdgeDirection.None;
        lastPinchScale = 1d;
    }

    private void AccumulateSwipe(Vector delta, PdfViewMode viewMode, Func<bool> canNavigate)
    {
        // Timing starts on the first delta of a gesture and later deltas only add up; deltas that
        // arrive while pinching are dropped.
        if (state == GestureState.Idle)
        {
            state = GestureState.Scrolling;
            swipeStartTime = DateTime.UtcNow;
            accumulatedDelta = default;
        }
        if (state != GestureState.Scrolling)
        {
            return;
        }
        accumulatedDelta += delta;
    }

    private void CompleteSwipe(PdfViewMode viewMode, Func<bool> canNavigate)
    {
        if (state == GestureState.Scrolling)
        {
            // elapsed runs from the first delta to EndScroll, so a slow drag over the same
            // distance yields a lower velocity.
            double elapsed = (DateTime.UtcNow - swipeStartTime).TotalSeconds;
            // With zero elapsed time, the velocity would divide by zero, so such a gesture never
            // navigates.
            if (elapsed > 0d)
            {
                double velocityX = accumulatedDelta.X / elapsed;
                double velocityY = accumulatedDelta.Y / elapsed;
                double distance = Math.Sqrt(accumulatedDelta.X * accumulatedDelta.X + accumulatedDelta.Y * accumulatedDelta.Y);
                // Example: a total of (−120, 10) over 0.3 s gives a distance of about 120.4 and
                // |velocityX| = 400, so both thresholds pass; X dominates and is negative, so the
                // direction is +1.
                if (distance >= SwipeDistanceThreshold &&
                    (Math.Abs(velocityX) >= SwipeVelocityThreshold || Math.Abs(velocityY) >= SwipeVelocityThreshold))
                {
                    int direction;
                    if (Math.Abs(accumulatedDelta.X) > Math.Abs(accumulatedDelta.Y))
                    {
                        direction = accumulatedDelta.X < 0d ? 1 : -1;
                    }
                    else
                    {
                        direction = accumulatedDelta.Y < 0d ? 1 : -1;
                    }
                    if (direction != 0 && canNavigate())
                    {
                        PageNavigationRequested?.Invoke(direction);
                    }
                }
            }
        }
        // This reset runs on every call, so EndScroll also returns a pinch in progress to Idle and
        // drops any accumulated delta.
        state = GestureState.Idle;
        accumulatedDelta = default;
    }

    private void HandleEdgeScroll(Vector delta, Func<bool> canNavigate)
    {
        // Top and left count as reached at an offset of zero or less, while bottom and right allow
        // one unit of slack: an extent of 2000 and a viewport of 800 give a largest offset of
        // 1200, and 1199 already counts.
        bool atTop = ScrollOffset.Y <= 0d;
        // The bounds compare against Extent minus Viewport, which is the largest scroll
        // offset for content larger than the viewport.
        bool atBottom = ScrollOffset.Y >= ExtentSize.Height - ViewportSize.Height - 1d;
        bool atLeft = ScrollOffset.X <= 0d;
        bool atRight = ScrollOffset.X >= ExtentSize.Width - ViewportSize.Width - 1d;

        // Only one edge is chosen per delta, checked in the order top, bottom, left, right; a
        // positive Y delta at the top or a negative one at the bottom counts as pulling past that
        // edge.
        EdgeDirection edge = EdgeDirection.None;
        if (atTop && delta.Y > 0d)
        {
            edge = EdgeDirection.Top;
        }
        else if (atBottom && delta.Y < 0d)
        {
            edge = EdgeDirection.Bottom;
        }
        else if (atLeft && delta.X > 0d)
        {
            edge = EdgeDirection.Left;
        }
        else if (atRight && delta.X < 0d)
        {
            edge = EdgeDirection.Right;
        }

        // Moving to a different edge, or off all edges, discards the overscroll gathered so far;
        // reaching a new edge arms the trigger.
        if (edge != currentEdge)
        {
            currentEdge = edge;
            accumulatedDelta = default;
            edgeArmed = edge != EdgeDirection.None;
        }

        if (!edgeArmed || edge == EdgeDirection.None)
        {
            return;
        }

        accumulatedDelta += delta;
        // Overscroll is the accumulated pull in the edge's outward direction: at the top, deltas
        // of +12 give 12, 24, 36, and navigation fires on the third. If canNavigate returns false,
        // the pull keeps growing and is checked again on the next delta.
        double overscroll = currentEdge switch
        {
            EdgeDirection.Top => accumulatedDelta.Y,
            EdgeDirection.Bottom => -accumulatedDelta.Y,
            EdgeDirection.Left => accumulatedDelta.X,
            EdgeDirection.Right => -accumulatedDelta.X,
            _ => 0d
        };

        if (overscroll >= EdgeOverscrollThreshold && canNavigate())
        {
            // Top and left map to −1, bottom and right to +1.
            int direction = currentEdge switch
            {
                EdgeDirection.Top => -1,
                EdgeDirection.Bottom => 1,
                EdgeDirection.Left => -1,
                EdgeDirection.Right => 1,
                _ => 0
            };
            if (direction != 0)
            {
                PageNavigationRequested?.Invoke(direction);
                // After clearing currentEdge, the next delta at the same edge counts as a change
                // and rearms with zero overscroll, so each further step needs another 30 units.
                accumulatedDelta = default;
                edgeArmed = false;
                currentEdge = EdgeDirection.None;
            }
        }
    }

    private enum GestureState
    {
        Idle,
        Scrolling,
        Pinching
    }

    private enum EdgeDirection
    {
        None,
        Top,
        Bottom,
        Left,
        Right
    }
}
