namespace Daldevel.Protocols.Spice.Structs;

/// <summary>
/// Client messages of the main channel.
/// </summary>
internal static class SPICE_MSGC
{
    public const ushort SPICE_MSGC_MAIN_ATTACH_CHANNELS = 104;
    public const ushort SPICE_MSGC_MAIN_MOUSE_MODE_REQUEST = 105;
    public const ushort SPICE_MSGC_MAIN_AGENT_START = 106;
    public const ushort SPICE_MSGC_MAIN_AGENT_DATA = 107;
}
