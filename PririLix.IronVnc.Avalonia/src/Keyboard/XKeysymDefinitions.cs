namespace PririLix.IronVnc.Avalonia.Keyboard;

/// <summary>X11 keysyms (X11/keysymdef.h) the translators test for.</summary>
internal static class XKeysymDefinitions
{
    public const uint XK_Num_Lock = 0xFF7F;
    public const uint XK_Scroll_Lock = 0xFF14;
    public const uint XK_Caps_Lock = 0xFFE5;
    public const uint XK_Alt_L = 0xFFE9;
    public const uint XK_Alt_R = 0xFFEA;
}
