namespace PririLix.IronVnc.Core.Keyboard;

/// <summary>
/// Per-server-variant keyboard quirks.
/// </summary>
public interface IVncKeyboardVariant
{
    /// <summary>
    /// Keysym sent for the left Alt key; a variant may map it to a different keysym.
    /// </summary>
    uint LeftAltKeysym { get; }

    uint RightAltKeysym { get; }

    /// <summary>
    /// Keysyms sent in array order to produce Ctrl+Alt+Delete on this server variant.
    /// </summary>
    uint[] CtrlAltDeleteSequence { get; }

    /// <summary>
    /// Whether Caps/Num/Scroll Lock are forwarded to the server.
    /// </summary>
    bool ForwardLockKeys { get; }
}
