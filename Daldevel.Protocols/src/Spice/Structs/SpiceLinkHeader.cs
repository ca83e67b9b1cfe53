using System.Runtime.InteropServices;

namespace Daldevel.Protocols.Spice.Structs;

/// <summary>
/// Starts the link message and the server's link reply: the "REDQ" magic, the protocol version and
/// the size of the body that follows.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct SpiceLinkHeader
{
    public uint magic;
    public uint major_version;
    public uint minor_version;
    public uint size;
}
