namespace PririLix.Avalonia.Core;

/// <summary>How touch input drives the remote pointer.</summary>
public enum SessionTouchMode
{
    /// <summary>The remote pointer goes where the finger touches; a touch is a left-button press.</summary>
    Direct,

    /// <summary>The finger steers the remote pointer like a touchpad; a tap clicks where the pointer is.</summary>
    Touchpad,
}
