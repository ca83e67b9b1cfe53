namespace PririLix.ILo.Input;

/// <summary>Button bits of a HID mouse report.</summary>
public static class HidMouse
{
    public const byte None = 0x00;
    public const byte Left = 0x01;
    public const byte Right = 0x02;
    public const byte Middle = 0x04;
}
