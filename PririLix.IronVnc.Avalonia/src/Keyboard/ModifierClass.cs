namespace PririLix.IronVnc.Avalonia.Keyboard;

/// <summary>The modifier a physical key belongs to, whichever side it sits on.</summary>
internal enum ModifierClass
{
    None,
    Ctrl,
    Alt,
    Shift,
    Super,
}
