using System.Runtime.InteropServices;

namespace Daldevel.Protocols.Spice.Structs;

/// <summary>
/// A new drawing surface; surface 0 is the screen.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct SpiceMsgSurfaceCreate
{
    public uint surface_id;
    public uint width;
    public uint height;
    public uint format;
    public uint flags;
}
