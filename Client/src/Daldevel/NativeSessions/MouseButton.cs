namespace Daldevel.NativeSessions;

/// <summary>
/// The button bits of a remote pointer event (as VNCControl.2 writes them): left, middle, right, wheel up and
/// wheel down.
/// </summary>
public enum MouseButton
{
    ActionButton1 = 1,
    MiddleButton = 2,
    ActionButton2 = 4,
    WheelScrollUp = 8,
    WheelScrollDown = 16,
}
