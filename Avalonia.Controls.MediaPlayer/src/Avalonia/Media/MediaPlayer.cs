using System.ComponentModel;
using System.Runtime.CompilerServices;
using Avalonia.Logging;
using CynoNor.Licensing;

namespace Avalonia.Media;

/// <summary>
/// Enables media playback without UI.
/// For a control to display video, see <see cref="MediaPlayerView"/>.
/// </summary>
public sealed class MediaPlayer : IMediaPlayer, IMediaRendererProvider, INotifyPropertyChanged
{
    /// <summary>
    /// Runs once, before the first use of the type. A LicenseException here fails type
    /// initialization, and the type stays unusable for the rest of the process.
    /// </summary>
    static MediaPlayer()
    {
        var product = "Avalonia.Controls.Media";
        var builds = LicenseEntry.OpenLicenseBuilds(null);
        if (builds.Count == 0)
            throw new LicenseException(Strings.NoLicensingMechanism);
        // Picks the newest build that lists this product, ordered by PublishDate. A build without
        // a PublishDate is treated as the oldest.
        var productBuild = builds.OrderByDescending(l => l.PublishDate ?? DateTimeOffset.MinValue)
            .FirstOrDefault(l => l.Records.Any(p => p.ProductPackage == product));
        if (productBuild == null)
            throw new LicenseException(Strings.NoLicenseForProduct(product));
        // The expiration is given as seconds since the Unix epoch.
        productBuild.WithExpiration(DateTimeOffset.FromUnixTimeSeconds(1788220800));
        productBuild.WithProduct(product);
        productBuild.WithDisplayWatermarkBehavior(true, false);
        // A lambda is passed so the sink is read at log time, and setting Options later still
        // takes effect.
        MediaPlayerLogDispatcher.Configure(() => IMediaBackendProvider.Options?.LogSink);
    }

    private readonly IRenderSource _backend;

    /// <summary>
    /// Occurs when video has natural size information. But is unnecessary when video has only audio mode.
    /// </summary>
    public event EventHandler<NaturalSizeChangedEventArgs>? NaturalSizeChanged;

    /// <summary>
    /// Occurs when the player becomes ready to play.
    /// </summary>
    public event EventHandler? MediaPrepared;

    /// <summary>
    /// Occurs when the player starts playing.
    /// </summary>
    public event EventHandler? MediaStarted;

    /// <summary>
    /// Occurs when the player is paused.
    /// </summary>
    public event EventHandler? MediaPaused;

    /// <summary>
    /// Occurs when the player is stopped.
    /// </summary>
    public event EventHandler? MediaStopped;

    /// <summary>
    /// Occurs when media playback is completed.
    /// </summary>
    public event EventHandler? MediaPlaybackCompleted;

    /// <summary>
    /// Occurs when an error is occurred by Media Backend.
    /// </summary>
    public event EventHandler<MediaPlayerErrorEventArgs>? ErrorOccurred;

    /// <summary>
    /// Create instance.
    /// </summary>
    /// <exception cref="InvalidOperationException"></exception>
    public MediaPlayer()
    {
        IRenderSource? backend = null;
        
        IMediaBackendProvider? provider = IMediaBackendProvider.Current;
        // A provider is used only when it reports platform support. Otherwise the built-in
        // selection below applies.
        if (provider?.IsSupportedOnPlatform == true)
        {
            backend = provider.CreateBackend();
        }
        else
        {
            // Use native backend based on the platform
            if (OperatingSystem.IsMacOS() || OperatingSystem.IsIOS())
            {
                backend = new MediaPlayerBackend();
            }
            else if (OperatingSystem.IsWindows())
            {
                backend = new MediaFoundationPlayer();
            }

            // Use vlc backend for linux or options asked
            if (OperatingSystem.IsLinux() || IMediaBackendProvider.Options?.VlcOptions is { ForceVlcBackend: true })
            {
                backend = new VlcMediaPlayerBackend();
            }
        }

        _backend = backend ?? throw new InvalidOperationException("No available backend for MediaPlayer to use.");
        _backend.PropertyChanged += BackendOnPropertyChanged;
        _backend
            .StateChanged += BackendOnStateChanged;
        _backend.ErrorOccurred += BackendOnErrorOccurred;
        _backend.NaturalSizeChanged += BackendOnNaturalSizeChanged;
        Log(LogEventLevel.Information, $"Created media player with backend {_backend.GetType().Name}.");
    }

    /// <summary>
    /// Inferred from the backend type on every log call.
    /// </summary>
    private string? BackendName => MediaPlayerLogDispatcher.InferBackendName(_backend.GetType());

    private void Log(LogEventLevel level, string message, Exception? exception = null)
    {
        MediaPlayerLogDispatcher.Log(level, "MediaPlayer", message, BackendName, exception);
    }

    private void BackendOnNaturalSizeChanged(object? sender, NaturalSizeChangedEventArgs e)
    {
        NaturalSizeChanged?.Invoke(this, e);
    }

    private void BackendOnErrorOccurred(object? sender, MediaPlayerErrorEventArgs e)
    {
        RaiseErrorOccurred(e.Message);
    }

    private void BackendOnStateChanged(object? sender, PlayerStateChangedArgs e)
    {
        // Only these states raise events. Closed is reported as MediaPlaybackCompleted, and any
        // other state raises nothing.
        switch (e.Second)
        {
            case PlayerState.Ready:
                MediaPrepared?.Invoke(this, EventArgs.Empty);
                break;
            case PlayerState.Closed:
                MediaPlaybackCompleted?.Invoke(this, EventArgs.Empty);
                break;
            case PlayerState.Playing:
                MediaStarted?.Invoke(this, EventArgs.Empty);
                break;
            case PlayerState.Paused:
                MediaPaused?.Invoke(this, EventArgs.Empty);
                break;
            case PlayerState.Stopped:
                MediaStopped?.Invoke(this, EventArgs.Empty);
                break;
        }
    }
    
    private void BackendOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Backend property names are compared with this class's member names, so a name is
        // forwarded only if it matches exactly. Unlisted names are dropped.
        switch (e.PropertyName)
        {
            case nameof(Position):
                OnPropertyChanged(nameof(Position));
                break;
            case nameof(Statistics):
                OnPropertyChanged(nameof(Statistics));
                break;
            case nameof(Volume):
                OnPropertyChanged(nameof(Volume));
                break;
            case nameof(IsLoopingEnabled):
                OnPropertyChanged(nameof(IsLoopingEnabled));
                break;
            case nameof(IsMuted):
                OnPropertyChanged(nameof(IsMuted));
                break;
            case nameof(Duration):
            case nameof(IsSeekable):
            case nameof(IsBuffering):
            case nameof(BufferProgress):
                OnPropertyChanged(e.PropertyName);
                break;
            case nameof(HasVideo):
                OnPropertyChanged(nameof(HasVideo));
                break;
        }
    }

    /// <summary>
    /// Current source.
    /// </summary>
    public MediaSource? Source => _backend.Source;

    /// <summary>
    /// Last error message.
    /// </summary>
    public string LastErrorMessage { get; private set; }

    /// <summary>
    /// Get or set position of the media player.
    /// </summary>
    public TimeSpan Position
    {
        get => _backend.Position;
        set => SeekTo(value);
    }

    /// <summary>
    /// Get or set volume of the media player.
    /// </summary>
    public double Volume
    {
        get => _backend.Volume;
        set => _backend.Volume = value;
    }

    /// <summary>
    /// Get or set whether the media player is looping.
    /// </summary>
    public bool IsLoopingEnabled
    {
        get => _backend.IsLoopingEnabled;
        set => _backend.IsLoopingEnabled = value;
    }

    /// <summary>
    /// Get or set whether the media player is muted.
    /// </summary>
    public bool IsMuted
    {
        get => _backend.IsMuted;
        set => _backend.IsMuted = value;
    }

    /// <summary>
    /// Whether the media player has video.
    /// </summary>
    public bool HasVideo => _backend.HasVideo;

    /// <summary>
    /// Current statistics or null if <see cref="LoadedBehavior" /> = <see cref="MediaPlayerLoadedBehavior.Manual" />.
    /// </summary>
    public MediaStatistics Statistics => _backend.Statistics;
    
    /// <summary>
    /// Defines whether the video surface belongs to the player itself.
    /// </summary>
    public bool StandaloneRendererMode
    {
        get
        {
            // Backends without video output always report false here.
            if (_backend is not IVisualHost b) return false;
            return b.HasExplicitRenderer;
        }
        set
        {
            // A backend without video output raises ErrorOccurred instead of throwing.
            if (_backend is not IVisualHost b)
            {
                RaiseErrorOccurred("StandaloneRendererMode only applies for backends with video output.");
                return;
            }

            b.HasExplicitRenderer = value;
        }
    }
    
    /// <summary>
    /// Loaded behavior of the media player.
    /// </summary>
    public MediaPlayerLoadedBehavior LoadedBehavior
    {
        get => _backend.LoadedBehavior;
        set => _backend.LoadedBehavior = value;
    }
    
    /// <summary>
    /// Get whether the source of the media player is seekable.
    /// </summary>
    public bool IsSeekable => _backend.IsSeekable;
    
    /// <summary>
    /// Gets a value indicating whether the player is currently buffering.
    /// </summary>
    public bool IsBuffering => _backend.IsBuffering;
    
    /// <summary>
    /// Gets the current buffering progress when the backend reports it. The value is in the range 0..1 or null if unknown/not supported.
    /// </summary>
    public double? BufferProgress => _backend.BufferProgress;
    
    /// <summary>
    /// Duration of the media. Null if the <see cref=" LoadedBehavior"/> = <see cref="MediaPlayerLoadedBehavior.Manual" />, or the video is unbounded (a live or realtime stream).
    /// </summary>
    public TimeSpan? Duration => _backend.Duration;

    private void RaiseErrorOccurred(string message)
    {
        var text = message ?? string.Empty;
        // The message is stored before the event fires, so handlers can read LastErrorMessage.
        LastErrorMessage = text;
        Log(LogEventLevel.Error, text);
        ErrorOccurred?.Invoke(this, new MediaPlayerErrorEventArgs(text));
    }

    /// <summary>
    /// Initialize the media player. Use this method when <see cref="LoadedBehavior" /> is <see cref="MediaPlayerLoadedBehavior.Manual" />.
    /// </summary>
    /// <returns>awaitable task</returns>
    public async Task InitializeAsync()
    {
        Log(LogEventLevel.Debug, "Initialize requested.");
        if (_backend.CurrentState == PlayerState.Releasing)
        {
            RaiseErrorOccurred("Cannot call InitializeAsync when the media player is in Error state.");
            return;
        }
        await _backend.InitializeAsync();
    }

    public Task SetSourceAsync(MediaSource source)
    {
        Log(LogEventLevel.Debug, $"SetSource requested with {source.GetType().Name}.");
        // In the Releasing state the source is not passed on. The error is raised and a completed
        // task is returned.
        if (_backend.CurrentState != PlayerState.Releasing) return _backend.SetSourceAsync(source);
        RaiseErrorOccurred("Cannot set Source when the media player is in Error state.");
        return Task.CompletedTask;
    }

    /// <summary>
    /// Change CurrentState to Prepared.
    /// </summary>
    /// <returns>awaitable task</returns>
    public async Task PrepareAsync()
    {
        Log(LogEventLevel.Debug, "Prepare requested.");
        if (_backend.CurrentState == PlayerState.Releasing)
        {
            RaiseErrorOccurred("Cannot call PrepareAsync when the media player is in Error state.");
            return;
        }
        await _backend.PrepareAsync();
    }

    /// <summary>
    /// Call this method when CurrentState is Prepared or Paused. Changes CurrentState to Playing.
    /// </summary>
    /// <returns>awaitable task</returns>
    public async Task PlayAsync()
    {
        Log(LogEventLevel.Debug, "Play requested.");
        if (_backend.CurrentState == PlayerState.Releasing)
        {
            RaiseErrorOccurred("Cannot call PlayAsync when the media player is in Error state.");
            return;
        }
        await _backend.PlayAsync();
    }

    /// <summary>
    /// Call this method when CurrentState is Playing. Changes CurrentState to Paused.
    /// </summary>
    /// <returns>awaitable task</returns>
    public async Task PauseAsync()
    {
        Log(LogEventLevel.Debug, "Pause requested.");
        if (_backend.CurrentState == PlayerState.Releasing)
        {
            RaiseErrorOccurred("Cannot call PauseAsync when the media player is in Error state.");
            return;
        }
        await _backend.PauseAsync();
    }

    /// <summary>
    /// Stop the media player. but its source is still been set.
    /// </summary>
    /// <returns>awaitable task</returns>
    public async Task StopAsync()
    {
        Log(LogEventLevel.Debug, "Stop requested.");
        if (_backend.CurrentState == PlayerState.Releasing)
        {
            RaiseErrorOccurred("Cannot call StopAsync when the media player is in Error state.");
            return;
        }
        await _backend.StopAsync();
    }

    /// <summary>
    /// Seek the media player to specified position.
    /// </summary>
    /// <param name="timeSpan">position to seek to</param>
    private void SeekTo(TimeSpan timeSpan)
    {
        Log(LogEventLevel.Debug, $"Seek requested to {timeSpan}.");
        if (_backend.CurrentState == PlayerState.Releasing)
        {
            RaiseErrorOccurred("Cannot seek when the media player is in Error state.");
            return;
        }
        // The position is clamped to 0..Duration, with no upper bound when Duration is null. For
        // example, with a Duration of 90 s, -5 s becomes 0 and 120 s becomes 90 s.
        _backend.Position = TimeSpanExtensions.Clamp(timeSpan, TimeSpan.Zero, Duration ?? TimeSpan.MaxValue);
    }

    /// <summary>
    /// Intended to release resources/nativeHandles.
    /// </summary>
    /// <returns>awaitable task</returns>
    public Task ReleaseAsync()
    {
        Log(LogEventLevel.Debug, "Release requested.");
        return _backend.ReleaseAsync();
    }

    /// <summary>
    /// Method should be called before the object is destructed.
    /// </summary>
    /// <returns>awaitable task</returns>
    public Task UnInitialize()
    {
        Log(LogEventLevel.Debug, "UnInitialize requested.");
        return _backend.UnInitialize();
    }

    /// <summary>
    /// Sets the player target visual to render video on.
    /// </summary>
    /// <param name="visual">The target visual.</param>
    public void UpdateTargetVisual(Visual visual)
    {
        Log(LogEventLevel.Debug, $"UpdateTargetVisual requested with {visual?.GetType().Name ?? "null"}.");
        // Wrong backend type and null visual are reported through ErrorOccurred, not as
        // exceptions.
        if (_backend is not IVisualHost b)
        {
            RaiseErrorOccurred("This method only applies for ICompositionBackend objects.");
            return;
        }

        if (visual is not { })
        {
            RaiseErrorOccurred("visual on UpdateTargetVisual cannot be null.");
            return;
        }

        b.OnAttach(visual);
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    MediaRenderer IMediaRendererProvider.GetCurrentRenderer()
    {
        return _backend.Renderer;
    }

    void IMediaRendererProvider.DestroyRenderer()
    {
        
    }
}
