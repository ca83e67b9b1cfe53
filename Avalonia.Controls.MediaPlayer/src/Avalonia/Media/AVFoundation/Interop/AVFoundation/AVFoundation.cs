/*
 * Mirror AVFoundation's player and player-item status enumerations, keeping the same numeric
 * values for Unknown, ReadyToPlay and Failed.
 */
namespace Avalonia.Media.AVFoundation.Interop.AVFoundation;

internal enum AVPlayerItemStatus
{
    Unknown = 0,
    ReadyToPlay = 1,
    Failed = 2,
}

internal enum AVPlayerStatus
{
    Unknown = 0,
    ReadyToPlay = 1,
    Failed = 2,
}
