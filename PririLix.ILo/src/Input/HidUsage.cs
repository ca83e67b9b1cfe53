namespace PririLix.ILo.Input;

/// <summary>USB HID usages of the keyboard page (0x07) that the session names.</summary>
public static class HidUsage
{
    public const byte None = 0x00;
    public const byte Delete = 0x4C;
    public const byte LeftCtrl = 0xE0;
    public const byte LeftShift = 0xE1;
    public const byte LeftAlt = 0xE2;
    public const byte RightGui = 0xE7;

    /// <summary>The eight modifier keys, LeftCtrl to RightGui.</summary>
    public static bool IsModifier(byte usage) => usage >= LeftCtrl && usage <= RightGui;

    /// <summary>The modifier's bit in a report's first byte; 0 for other keys.</summary>
    public static byte ModifierBit(byte usage) => IsModifier(usage) ? (byte)(1 << (usage - LeftCtrl)) : None;
}
