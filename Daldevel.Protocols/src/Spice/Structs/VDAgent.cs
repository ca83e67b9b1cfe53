namespace Daldevel.Protocols.Spice.Structs;

/// <summary>
/// Guest agent messages, carried in the main channel's agent data: a 20-byte header (protocol,
/// type, opaque, size), then the payload.
/// </summary>
internal static class VDAgent
{
    public const uint VD_AGENT_PROTOCOL = 1;

    /// <summary>
    /// Largest agent data message; longer agent messages go out in several.
    /// </summary>
    public const int SPICE_AGENT_MAX_DATA_SIZE = 2048;

    public const uint VD_AGENT_MOUSE_STATE = 1;
    public const uint VD_AGENT_MONITORS_CONFIG = 2;
    public const uint VD_AGENT_REPLY = 3;
    public const uint VD_AGENT_CLIPBOARD = 4;
    public const uint VD_AGENT_DISPLAY_CONFIG = 5;
    public const uint VD_AGENT_ANNOUNCE_CAPABILITIES = 6;
    public const uint VD_AGENT_CLIPBOARD_GRAB = 7;
    public const uint VD_AGENT_CLIPBOARD_REQUEST = 8;
    public const uint VD_AGENT_CLIPBOARD_RELEASE = 9;
    public const uint VD_AGENT_MAX_CLIPBOARD = 13;

    public const uint VD_AGENT_CLIPBOARD_NONE = 0;
    public const uint VD_AGENT_CLIPBOARD_UTF8_TEXT = 1;
    public const uint VD_AGENT_CLIPBOARD_IMAGE_PNG = 2;
    public const uint VD_AGENT_CLIPBOARD_IMAGE_BMP = 3;
}
