namespace Daldevel.Protocols.Spice.Structs;

/// <summary>
/// Channel capabilities the client announces. One word goes to every channel, and each channel
/// reads only its own bits, so a bit's meaning depends on the channel type.
/// </summary>
internal static class ChannelCapabilities
{
    /// <summary>Main: the server may send the VM name and UUID.</summary>
    public const uint CAP_CHAN_MAIN_NAME = 1u << 1;

    /// <summary>Main: the agent-connected message carries the agent's tokens.</summary>
    public const uint CAP_CHAN_MAIN_AGENT = 1u << 2;

    /// <summary>Display: the client may report on video streams.</summary>
    public const uint CAP_CHAN_DISPLAY_STREAM_REPORT = 1u << 4;

    /// <summary>Display: the server may hand over a GL scanout.</summary>
    public const uint CAP_CHAN_DISPLAY_GL_SCANOUT = 1u << 7;

    /// <summary>Playback: the audio stream may be Opus.</summary>
    public const uint CAP_CHAN_AUDIO_PLAYBACK = 1u << 3;

    /// <summary>Playback: the server may send volume and mute messages.</summary>
    public const uint CAP_CHAN_AUDIO_PLAYBACK_VOLUME = 1u << 1;

    /// <summary>Playback: the server may send the latency to keep.</summary>
    public const uint CAP_CHAN_AUDIO_PLAYBACK_LATENCY = 1u << 2;

    /// <summary>Record: the captured stream may be Opus.</summary>
    public const uint CAP_CHAN_AUDIO_RECORD = 1u << 2;

    /// <summary>Record: the server may send volume and mute messages.</summary>
    public const uint CAP_CHAN_AUDIO_RECORD_VOLUME = 1u << 1;

    /// <summary>Record has no latency message: no bit.</summary>
    public const uint CAP_CHAN_AUDIO_RECORD_LATENCY = 0;
}
