using System.Runtime.InteropServices;

namespace Daldevel.Protocols.Spice.Structs;

/// <summary>
/// The main channel's first message: the session id that the other channels link with, the mouse
/// modes and the agent's state.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct SpiceMsgMainInit
{
    public uint session_id;
    public uint display_channels_hint;
    public uint supported_mouse_modes;
    public uint current_mouse_mode;
    public uint agent_connected;
    public uint agent_tokens;
    public uint multi_media_time;
    public uint ram_hint;
}
