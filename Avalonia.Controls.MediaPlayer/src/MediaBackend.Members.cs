using Avalonia.Media;

/// <summary>
/// The playback values each backend supplies, and the names the player reads them by.
/// Position reads the last reported position; setting it queues a seek for SeekCoreAsync.
/// </summary>
internal abstract partial class MediaBackend<T>
    where T : MediaRenderer
{
    public abstract event EventHandler<NaturalSizeChangedEventArgs>? NaturalSizeChanged;

    public abstract MediaSource? Source { get; }

    public virtual TimeSpan Position
    {
        get => GetPosition();
        set => EnqueueFireAndForget(() => SeekCoreAsync(value));
    }

    public abstract TimeSpan? Duration { get; }

    public abstract bool IsSeekable { get; }

    public abstract bool IsBuffering { get; }

    public abstract double? BufferProgress { get; }

    public abstract bool HasVideo { get; }

    public abstract double Volume { get; set; }

    public abstract bool IsMuted { get; set; }

    public abstract bool IsLoopingEnabled { get; set; }

    public PlayerState CurrentState => State;

    event EventHandler<PlayerStateChangedArgs> IRenderSource.StateChanged
    {
        add => StateChanged2 += value;
        remove => StateChanged2 -= value;
    }

    event EventHandler<MediaPlayerErrorEventArgs> IRenderSource.ErrorOccurred
    {
        add => ErrorOccurred2 += value;
        remove => ErrorOccurred2 -= value;
    }

    Task IRenderSource.UnInitialize() => UnInitializeAsync();

    protected virtual Task SeekCoreAsync(TimeSpan position) => Task.CompletedTask;
}
