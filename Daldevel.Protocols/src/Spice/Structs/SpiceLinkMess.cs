using System.Runtime.InteropServices;

namespace Daldevel.Protocols.Spice.Structs;

/// <summary>
/// The client's link message: the channel to open and, after the 18-byte fixed part, one word of
/// common capabilities and one word of channel capabilities.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct SpiceLinkMess
{
    public uint connection_id;
    public byte channel_type;
    public byte channel_id;
    public uint num_common_caps;
    public uint num_channel_caps;
    public uint caps_offset;
    public uint common_caps;
    public uint channel_caps;

    public SpiceLinkMess()
    {
        num_common_caps = 1;
        num_channel_caps = 1;
        caps_offset = 18;
    }
}
