/*
 * Defines the contract for a pluggable playback session. StartAsync receives the sink factory
 * through which frames are obtained, and the other async methods control playback. Each change is
 * reported as a whole CustomMediaBackendState snapshot, through both StateChanged and State.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;

namespace Avalonia.Media;

public enum CustomMediaBackendPlaybackState
{
    Ready,
    Playing,
    Paused,
    Stopped,
    PlaybackCompleted,
    Error
}

public interface ICustomMediaBackendSession : IAsyncDisposable
{
    CustomMediaBackendState State { get; }

    event Action<CustomMediaBackendState> StateChanged;

    ValueTask StartAsync(CustomMediaBackendFrameSinkFactory sinkFactory, CancellationToken cancellationToken);

    ValueTask PauseAsync(CancellationToken cancellationToken);

    ValueTask StopAsync(CancellationToken cancellationToken);

    ValueTask SeekAsync(TimeSpan position, CancellationToken cancellationToken);

    ValueTask SetVolumeAsync(double volume, CancellationToken cancellationToken);

    ValueTask SetMutedAsync(bool isMuted, CancellationToken cancellationToken);
}

/// <summary>
/// As a record struct, a default instance has PlaybackState Ready, zero Position, false flags, and
/// null in every reference or nullable member.
/// </summary>
public readonly record struct CustomMediaBackendState
{
    public CustomMediaBackendPlaybackState PlaybackState { get; init; }
    public TimeSpan Position { get; init; }
    public TimeSpan? Duration { get; init; }
    public bool IsSeekable { get; init; }
    public bool IsBuffering { get; init; }
    public double? BufferProgress { get; init; }
    public Size? NaturalSize { get; init; }
    public MediaStatistics Statistics { get; init; }
    public Exception Error { get; init; }
}
