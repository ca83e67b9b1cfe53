using Avalonia.Input;

namespace PririLix.Avalonia.Core.Input;

/// <summary>
/// Maps Avalonia physical keys to USB HID usage codes of the keyboard page (0x07), the codes
/// keyboard-over-IP consoles send.
/// </summary>
public static class PhysicalKeyHidMap
{
    private static readonly Dictionary<PhysicalKey, byte> Usages = Build();

    public static bool TryMap(PhysicalKey key, out byte usage) => Usages.TryGetValue(key, out usage);

    private static Dictionary<PhysicalKey, byte> Build()
    {
        var map = new Dictionary<PhysicalKey, byte>();
        void Run(PhysicalKey first, PhysicalKey last, byte usage)
        {
            for (var key = first; key <= last; key++, usage++)
            {
                map[key] = usage;
            }
        }

        Run(PhysicalKey.A, PhysicalKey.Z, 0x04);
        Run(PhysicalKey.Digit1, PhysicalKey.Digit9, 0x1E);
        Run(PhysicalKey.F1, PhysicalKey.F12, 0x3A);
        Run(PhysicalKey.F13, PhysicalKey.F24, 0x68);
        Run(PhysicalKey.NumPad1, PhysicalKey.NumPad9, 0x59);
        (PhysicalKey Key, byte Usage)[] single =
        [
            (PhysicalKey.Digit0, 0x27), (PhysicalKey.Enter, 0x28), (PhysicalKey.Escape, 0x29), (PhysicalKey.Backspace, 0x2A),
            (PhysicalKey.Tab, 0x2B), (PhysicalKey.Space, 0x2C), (PhysicalKey.Minus, 0x2D), (PhysicalKey.Equal, 0x2E),
            (PhysicalKey.BracketLeft, 0x2F), (PhysicalKey.BracketRight, 0x30), (PhysicalKey.Backslash, 0x31),
            (PhysicalKey.Semicolon, 0x33), (PhysicalKey.Quote, 0x34), (PhysicalKey.Backquote, 0x35), (PhysicalKey.Comma, 0x36),
            (PhysicalKey.Period, 0x37), (PhysicalKey.Slash, 0x38), (PhysicalKey.CapsLock, 0x39), (PhysicalKey.PrintScreen, 0x46),
            (PhysicalKey.ScrollLock, 0x47), (PhysicalKey.Pause, 0x48), (PhysicalKey.Insert, 0x49), (PhysicalKey.Home, 0x4A),
            (PhysicalKey.PageUp, 0x4B), (PhysicalKey.Delete, 0x4C), (PhysicalKey.End, 0x4D), (PhysicalKey.PageDown, 0x4E),
            (PhysicalKey.ArrowRight, 0x4F), (PhysicalKey.ArrowLeft, 0x50), (PhysicalKey.ArrowDown, 0x51), (PhysicalKey.ArrowUp, 0x52),
            (PhysicalKey.NumLock, 0x53), (PhysicalKey.NumPadDivide, 0x54), (PhysicalKey.NumPadMultiply, 0x55),
            (PhysicalKey.NumPadSubtract, 0x56), (PhysicalKey.NumPadAdd, 0x57), (PhysicalKey.NumPadEnter, 0x58),
            (PhysicalKey.NumPad0, 0x62), (PhysicalKey.NumPadDecimal, 0x63), (PhysicalKey.IntlBackslash, 0x64),
            (PhysicalKey.ContextMenu, 0x65), (PhysicalKey.NumPadEqual, 0x67),
            (PhysicalKey.ControlLeft, 0xE0), (PhysicalKey.ShiftLeft, 0xE1), (PhysicalKey.AltLeft, 0xE2), (PhysicalKey.MetaLeft, 0xE3),
            (PhysicalKey.ControlRight, 0xE4), (PhysicalKey.ShiftRight, 0xE5), (PhysicalKey.AltRight, 0xE6), (PhysicalKey.MetaRight, 0xE7),
        ];
        foreach (var (key, usage) in single)
        {
            map[key] = usage;
        }

        return map;
    }
}
