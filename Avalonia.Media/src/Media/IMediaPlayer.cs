using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Rendering;

namespace Avalonia.Media;

/// <summary>
/// Contract shared by the platform players. Loading, preparing, playback and release return tasks,
/// so they can finish after the call returns. The events follow the playback states.
/// INotifyPropertyChanged lets bindings observe properties such as Position, Volume and
/// IsBuffering.
/// </summary>
public interface IMediaPlayer : IMediaRendererProvider, INotifyPropertyChanged
{

    /// <summary>
    /// Occurs when the natural size of the video changes.
    /// </summary>
    event EventHandler<NaturalSizeChangedEventArgs> NaturalSizeChanged;

    /// <summary>
    /// Occurs when the media is loaded and ready to play.
    /// </summary>
    event EventHandler MediaPrepared;

    /// <summary>
    /// Occurs when the media starts playing.
    /// </summary>
    event EventHandler MediaStarted;

    /// <summary>
    /// Occurs when the media is paused.
    /// </summary>
    event EventHandler MediaPaused;

    /// <summary>
    /// Occurs when the media is stopped.
    /// </summary>
    event EventHandler MediaStopped;

    /// <summary>
    /// Occurs when the media reaches the end of playback.
    /// </summary>
    event EventHandler MediaPlaybackCompleted;

    /// <summary>
    /// Occurs when an error occurs during media playback or loading.
    /// </summary>
    event EventHandler<MediaPlayerErrorEventArgs> ErrorOccurred;

    /// <summary>
    /// The active media source, or <c>null</c> when nothing is loaded.
    /// </summary>
    MediaSource Source { get; }

    /// <summary>
    /// Sets the media source and prepares the renderer (not the playback), or releases the renderer if it is <c>null</c>.
    /// </summary>
    Task SetSourceAsync(MediaSource source);

    /// <summary>
    /// Gets last error message
    /// </summary>
    string LastErrorMessage { get; }

    /// <summary>
    /// Gets or sets the current playback position along the media timeline.
    /// Setting this value seeks to the specified position.
    /// </summary>
    TimeSpan Position { get; set; }

    /// <summary>
    /// Gets or sets the playback volume. The expected range is from 0.0 (silence) to 1.0 (full volume).
    /// </summary>
    double Volume { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether audio is muted while media keeps playing
    /// (distinct from <see cref="MediaControl.IsPausedProperty"/>, which toggles playback).
    /// </summary>
    bool IsMuted { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether playback restarts from the beginning
    /// when it reaches the end of the media.
    /// </summary>
    bool IsLoopingEnabled { get; set; }

    /// <summary>
    /// Determines whether current media source has at least one video stream. False means current media has no video playback.
    /// </summary>
    bool HasVideo { get; }

    /// <summary>
    /// Counters for the current media. MediaStatistics describes each value.
    /// </summary>
    MediaStatistics Statistics { get; }

    /// <summary>
    /// Gets or sets the loaded behavior of MediaPlayer. If "Manual", the first video frame (if it is video) will be renderer. 
    /// <para/>
    /// If "AutoPlay", the media will start playback immediately after preparing that, otherwise the current playback state remains unchanged.
    /// </summary>
    MediaPlayerLoadedBehavior LoadedBehavior { get; set; }

    /// <summary>
    /// Whether the media supports seeking.
    /// </summary>
    bool IsSeekable { get; }

    /// <summary>
    /// Whether the media is currently buffering.
    /// </summary>
    bool IsBuffering { get; }

    /// <summary>
    /// Buffering progress (0..1), or <see langword="null"/> if unknown or not buffering.
    /// </summary>
    double? BufferProgress { get; }

    /// <summary>
    /// Total duration if known; otherwise <see langword="null"/>.
    /// </summary>
    TimeSpan? Duration { get; }

    /// <summary>
    /// Initializes this instance (if it is needed).
    /// </summary>
    Task InitializeAsync();

    /// <summary>
    /// Prepares current source (only if it isn't prepared yet)
    /// </summary>
    Task PrepareAsync();

    /// <summary>
    /// Starts playback. If source is not assigned - no operation is performed.
    /// </summary>
    Task PlayAsync();

    /// <summary>
    /// Pauses playback. If source is not assigned - no operation is performed.
    /// </summary>
    Task PauseAsync();

    /// <summary>
    /// Stops playback. If source is not assigned - no operation is performed.
    /// </summary>
    Task StopAsync();

    /// <summary>
    /// Resets playback.
    /// </summary>
    Task ReleaseAsync();

    /// <summary>
    /// Prepares the instance to be uninitialized, so MediaPlayer can be safely unattached from target control or visual.
    /// </summary>
    Task UnInitialize();

    /// <summary>
    /// Sets the visual the player renders for. UnInitialize prepares the player to be detached from
    /// it again.
    /// </summary>
    void UpdateTargetVisual(Visual elemVisual);

    /// <summary>
    /// Standalone renderer is necessary to create a new surface to render directly on the native surface. Use this method only in specific cases (such as overlay), otherwise it may cause rendering problem using some APIs (for example ActualSizeChanged returns Size(0,0)).
    /// </summary>
    bool StandaloneRendererMode { get; set; }
}

/// <summary>
/// Supplies the renderer that draws the media. SetSourceAsync with null also releases it, as its
/// summary says.
/// </summary>
public interface IMediaRendererProvider
{
    /// <summary>
    /// Gets current renderer
    /// </summary>
    MediaRenderer GetCurrentRenderer();
    /// <summary>
    /// After this call, get the renderer again through GetCurrentRenderer instead of reusing an
    /// earlier reference.
    /// </summary>
    void DestroyRenderer();
}
