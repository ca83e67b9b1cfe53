namespace PririLix.Avalonia.Core;

/// <summary>Pointer buttons, numbered as the sessions' SendMouseButton takes them.</summary>
public enum SessionPointerButton
{
    Left = 0,
    Middle = 1,
    Right = 2,
}
