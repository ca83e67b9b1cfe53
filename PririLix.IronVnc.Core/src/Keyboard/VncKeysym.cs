/*
 * Holds the X11 keysym values the keyboard path sends, as uint constants grouped into special
 * values, editing and navigation keys, modifiers, lock keys, the first function key and keypad
 * keys; ranges beyond the listed entries are reached by adding an offset.
 */
namespace PririLix.IronVnc.Core.Keyboard;

/// <summary>
/// X11 keysym constants used by the VNC keyboard path.
/// Function keys continue at <c>F1 + n</c>, keypad digits at <c>Keypad0 + n</c>.
/// </summary>
public static class VncKeysym
{
    /// <summary>
    /// None is zero, and VoidSymbol is the all-ones 24-bit value, above every other constant here.
    /// </summary>
    public const uint None = 0x000000;
    public const uint VoidSymbol = 0xFFFFFF;

    public const uint Backspace = 0xff08;
    public const uint Tab = 0xff09;
    public const uint Enter = 0xff0d;
    public const uint Escape = 0xff1b;
    public const uint Home = 0xff50;
    public const uint Left = 0xff51;
    public const uint Up = 0xff52;
    public const uint Right = 0xff53;
    public const uint Down = 0xff54;
    public const uint PageUp = 0xff55;
    public const uint PageDown = 0xff56;
    public const uint End = 0xff57;
    public const uint Insert = 0xff63;
    public const uint Delete = 0xffff;
    public const uint ShiftLeft = 0xffe1;
    public const uint ShiftRight = 0xffe2;
    public const uint ControlLeft = 0xffe3;
    public const uint ControlRight = 0xffe4;
    public const uint Meta = 0xffe7;
    public const uint AltLeft = 0xffe9;
    public const uint AltRight = 0xffea;
    public const uint SuperLeft = 0xffeb;
    public const uint SuperRight = 0xffec;
    public const uint Menu = 0xff67;
    public const uint CapsLock = 0xffe5;
    public const uint NumLock = 0xff7f;
    public const uint ScrollLock = 0xff14;
    /// <summary>
    /// Only F1 is listed, so F12 is F1 + 11 = 0xffc9.
    /// </summary>
    public const uint F1 = 0xffbe;
    public const uint KeypadEnter = 0xff8d;
    public const uint KeypadMultiply = 0xffaa;
    public const uint KeypadAdd = 0xffab;
    public const uint KeypadSubtract = 0xffad;
    public const uint KeypadDecimal = 0xffae;
    public const uint KeypadDivide = 0xffaf;
    /// <summary>
    /// Keypad digit 9 is Keypad0 + 9 = 0xffb9, just below F1 at 0xffbe.
    /// </summary>
    public const uint Keypad0 = 0xffb0;
}
