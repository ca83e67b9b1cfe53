namespace Daldevel.NativeSessions;

/// <summary>
/// A cursor the session registered through OnNewCursor: the engine's image data (handed back on OnFreeCursor)
/// and the GDK cursor made from it.
/// </summary>
public struct RDPCursor
{
    public nint data;

    public Gdk.Cursor cursor;
}
