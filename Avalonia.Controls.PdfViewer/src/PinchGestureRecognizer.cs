/*
 * Tracks up to two touch or pen pointers on the target visual and raises PinchEventArgs while both
 * are down, then PinchEndedEventArgs when one of them leaves. The second press fixes the baseline
 * distance, the midpoint origin and the starting angle, and captures both pointers. Each later
 * move of either pointer reports scale as the current distance over the baseline. Release and
 * capture loss share ReleasePointer, and the Forward methods let other code feed presses and moves
 * in directly.
 */
using System;
using Avalonia;
using Avalonia.Input;
using Avalonia.Input.GestureRecognizers;

/// <summary>
/// Recognizes two-finger pinch gestures from touch and pen pointers.
/// </summary>
internal sealed class PinchGestureRecognizer : GestureRecognizer
{
    private IPointer? firstPointer;
    private IPointer? secondPointer;
    private Point firstPosition;
    private Point secondPosition;
    /// <summary>
    /// initialDistance, origin and previousAngle are set when the second pointer arrives; origin
    /// stays fixed for the whole pinch.
    /// </summary>
    private double initialDistance;
    private Point origin;
    private double previousAngle;

    internal bool IsPinching => firstPointer != null && secondPointer != null;

    internal void ReleasePointer(IPointer pointer)
    {
        bool wasPinching = IsPinching;
        if (!RemovePointer(pointer))
        {
            return;
        }
        if (wasPinching)
        {
            Target?.RaiseEvent(new PinchEndedEventArgs());
        }
    }

    protected override void PointerPressed(PointerPressedEventArgs e)
    {
        if (Target is not Visual visual ||
            (e.Pointer.Type != PointerType.Touch && e.Pointer.Type != PointerType.Pen))
        {
            return;
        }
        // Repeated presses of a tracked pointer are ignored, and so is a third pointer.
        if (firstPointer == e.Pointer || secondPointer == e.Pointer)
        {
            return;
        }
        if (firstPointer == null)
        {
            firstPointer = e.Pointer;
            firstPosition = e.GetPosition(visual);
            return;
        }
        if (secondPointer != null)
        {
            return;
        }

        secondPointer = e.Pointer;
        secondPosition = e.GetPosition(visual);
        initialDistance = GetDistance(firstPosition, secondPosition);
        // Coincident touch points give a distance of zero; 1 is used instead so the scale division
        // in PointerMoved never divides by zero.
        if (initialDistance <= 0d)
        {
            initialDistance = 1d;
        }
        origin = new Point((firstPosition.X + secondPosition.X) / 2d, (firstPosition.Y + secondPosition.Y) / 2d);
        previousAngle = GetAngle(firstPosition, secondPosition);
        Capture(firstPointer);
        Capture(secondPointer);
    }

    protected override void PointerMoved(PointerEventArgs e)
    {
        if (Target is not Visual visual)
        {
            return;
        }
        if (firstPointer == e.Pointer)
        {
            firstPosition = e.GetPosition(visual);
        }
        else if (secondPointer == e.Pointer)
        {
            secondPosition = e.GetPosition(visual);
        }
        else
        {
            return;
        }
        if (!IsPinching)
        {
            return;
        }

        // Example: a baseline of 100 and a current distance of 150 give a scale of 1.5. The
        // rotation argument is the previous angle minus the current one, so an angle moving from
        // 90 to 80 passes 10.
        double scale = GetDistance(firstPosition, secondPosition) / initialDistance;
        double angle = GetAngle(firstPosition, secondPosition);
        var pinchArgs = new PinchEventArgs(scale, origin, angle, previousAngle - angle);
        previousAngle = angle;
        Target?.RaiseEvent(pinchArgs);
        // A handler that marks the pinch handled also marks the pointer move handled.
        e.Handled = pinchArgs.Handled;
    }

    protected override void PointerReleased(PointerReleasedEventArgs e)
    {
        ReleasePointer(e.Pointer);
    }

    internal void ForwardPointerPressed(PointerPressedEventArgs e)
    {
        PointerPressed(e);
    }

    internal void ForwardPointerMoved(PointerEventArgs e)
    {
        PointerMoved(e);
    }

    protected override void PointerCaptureLost(IPointer pointer)
    {
        ReleasePointer(pointer);
    }

    private bool RemovePointer(IPointer pointer)
    {
        if (secondPointer == pointer)
        {
            secondPointer = null;
            return true;
        }
        if (firstPointer == pointer)
        {
            // Releasing the first pointer promotes the second into its slot, so a fresh press then
            // starts a new pinch with a new baseline.
            firstPointer = secondPointer;
            firstPosition = secondPosition;
            secondPointer = null;
            return true;
        }
        return false;
    }

    private static double GetDistance(Point a, Point b)
    {
        return Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
    }

    private static double GetAngle(Point a, Point b)
    {
        // Gives the angle of the line from b to a in degrees, folded into [0, 360): a = (0, −10)
        // and b = (0, 0) give atan2(−10, 0) = −90, which is returned as 270.
        double degrees = Math.Atan2(a.Y - b.Y, a.X - b.X) * 180d / Math.PI;
        return degrees < 0d ? degrees + 360d : degrees;
    }
}
