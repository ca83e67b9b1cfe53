/// <summary>
/// Opaque libvlc objects, only ever handled through pointers: a media (libvlc_media_t), the library
/// instance (libvlc_instance_t), a media player (libvlc_media_player_t), a log context (libvlc_log_t),
/// a renderer item (libvlc_renderer_item_t) and a dialog (libvlc_dialog_id).
/// </summary>
internal struct NativeMedia
{
}

internal struct NativeContext
{
}

internal struct NativePlayer
{
}

internal struct NativeLogContext
{
}

internal struct RendererItem
{
}

internal struct DialogId
{
}
