namespace PririLix.Avalonia.Core;

/// <summary>How the drawn pointer is sized in a session; DontResize is the zero value.</summary>
public enum SessionPointerSizeMode
{
    DontResize,
    UseRemote,
    ResizeWhenZooming,
}
