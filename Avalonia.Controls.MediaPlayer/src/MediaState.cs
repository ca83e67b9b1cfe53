/// <summary>
/// Playback state of a media or player, numbered as libvlc_state_t.
/// </summary>
internal enum MediaState
{
    NothingSpecial,
    Opening,
    Buffering,
    Playing,
    Paused,
    Stopped,
    Ended,
    Error
}

/// <summary>
/// The same states as the native functions return them; cast to MediaState for callers.
/// </summary>
internal enum NativeState
{
    NothingSpecial,
    Opening,
    Buffering,
    Playing,
    Paused,
    Stopped,
    Ended,
    Error
}
