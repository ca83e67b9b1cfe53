/*
 * Declares the contract a media backend offers to the player control: a renderer, playback state
 * and statistics, change events, settable position, volume, mute and looping, and asynchronous
 * operations from initialization to release. IVisualHost adds a visual attachment point, and
 * MediaBackend implements both interfaces.
 */
using System.ComponentModel;
using Avalonia;
using Avalonia.Media;

internal interface IRenderSource : INotifyPropertyChanged
{
    MediaRenderer Renderer { get; }

    MediaStatistics Statistics { get; }

    event EventHandler<PlayerStateChangedArgs> StateChanged;

    event EventHandler<MediaPlayerErrorEventArgs> ErrorOccurred;

    event EventHandler<NaturalSizeChangedEventArgs> NaturalSizeChanged;

    PlayerState CurrentState { get; }

    MediaSource Source { get; }

    TimeSpan Position { get; set; }

    TimeSpan? Duration { get; }

    double Volume { get; set; }

    bool IsMuted { get; set; }

    bool IsLoopingEnabled { get; set; }

    bool HasVideo { get; }

    bool IsSeekable { get; }

    bool IsBuffering { get; }

    /// <summary>
    /// Nullable, so an implementation can report that no progress value exists instead of giving a
    /// number.
    /// </summary>
    double? BufferProgress { get; }

    MediaPlayerLoadedBehavior LoadedBehavior { get; set; }

    Task InitializeAsync();

    Task SetSourceAsync(MediaSource source);

    Task PrepareAsync();

    Task PlayAsync();

    Task PauseAsync();

    Task StopAsync();

    Task ReleaseAsync();

    Task UnInitialize();
}

/// <summary>
/// OnAttach gives the host the visual it renders into.
/// </summary>
internal interface IVisualHost : IRenderSource, INotifyPropertyChanged
{
    bool HasExplicitRenderer { get; set; }

    void OnAttach(Visual visual);
}
