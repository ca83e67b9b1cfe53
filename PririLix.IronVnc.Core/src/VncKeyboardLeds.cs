namespace PririLix.IronVnc.Core;

/// <summary>
/// Diff returns this same type, so a true field in its result means that lock differs, not that it
/// is on.
/// </summary>
public readonly record struct VncKeyboardLeds(bool CapsLock, bool NumLock, bool ScrollLock)
{
    /// <summary>
    /// The locks of this instance that differ from <paramref name="local"/> —
    /// i.e. what must be toggled locally to match this state. An empty result
    /// means the two already agree.
    /// </summary>
    public VncKeyboardLeds Diff(VncKeyboardLeds local) => new(
        CapsLock != local.CapsLock,
        NumLock != local.NumLock,
        ScrollLock != local.ScrollLock);

    /// <summary>True when no lock is on.</summary>
    public bool IsEmpty => !CapsLock && !NumLock && !ScrollLock;
}
