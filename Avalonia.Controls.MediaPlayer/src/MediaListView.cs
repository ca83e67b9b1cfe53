using System;

/// <summary>
/// One libvlc media player. Its events arrive on libvlc's threads; handlers must not call back into
/// the player synchronously from there.
/// </summary>
internal unsafe class MediaListView
{
    private readonly NativePlayer* _handle;
    private readonly MediaEventManager _events;
    private Media2? _media;

    private MediaListView(MediaLibrary owner, NativePlayer* handle)
    {
        if (handle == null)
            throw new NativeException(NativeLogBinder.ErrorMessage());

        Owner = owner;
        _handle = handle;
        _events = new MediaEventManager(owner, NativeLogBinder.PlayerEventManager(handle));
        foreach (var type in new[]
                 {
                     KeyCode.MediaPlayerNothingSpecial, KeyCode.MediaPlayerOpening, KeyCode.MediaPlayerBuffering, KeyCode.MediaPlayerPlaying, KeyCode.MediaPlayerPaused,
                     KeyCode.MediaPlayerStopped, KeyCode.MediaPlayerEndReached, KeyCode.MediaPlayerEncounteredError, KeyCode.MediaPlayerTimeChanged, KeyCode.MediaPlayerPositionChanged,
                     KeyCode.MediaPlayerSeekableChanged, KeyCode.MediaPlayerLengthChanged
                 })
            _events.Attach(type);
        _events.Handler = OnEvent;
    }

    /// <summary>
    /// Creates an empty player of the library.
    /// </summary>
    public static MediaListView Create(MediaLibrary library) => new(library, NativeLogBinder.PlayerNew(library.Handle));

    /// <summary>
    /// Creates a player that already holds the media.
    /// </summary>
    public static MediaListView FromMedia(Media2 media) => new(media.Owner, NativeLogBinder.PlayerNewFromMedia(media.NativeHandle)) { _media = media };

    public MediaLibrary Owner { get; }

    public Media2? Media
    {
        get => _media;
        set
        {
            NativeLogBinder.PlayerSetMedia(_handle, value is null ? null : value.NativeHandle);
            _media = value;
        }
    }

    public MediaState State => (MediaState)NativeLogBinder.PlayerState(_handle);

    /// <summary>
    /// Audio volume in percent, 0 to 100.
    /// </summary>
    public int Volume
    {
        get => NativeLogBinder.PlayerGetVolume(_handle);
        set => NativeLogBinder.PlayerSetVolume(_handle, value);
    }

    public void Play()
    {
        if (NativeLogBinder.PlayerPlay(_handle) != 0)
            throw new NativeException(NativeLogBinder.ErrorMessage());
    }

    public void Pause() => NativeLogBinder.PlayerSetPause(_handle, 1);

    public void Stop() => NativeLogBinder.PlayerStop(_handle);

    public void SeekTo(TimeSpan position) => NativeLogBinder.PlayerSetTime(_handle, (long)position.TotalMilliseconds);

    public void SetVideoCallbacks(IResolveCallback? lockCallback, IVisitCallback? unlockCallback, ICallbackPair? displayCallback, IntPtr opaque)
        => NativeLogBinder.SetVideoCallbacks(_handle, lockCallback, unlockCallback, displayCallback, opaque);

    public void SetVideoFormatCallbacks(IQueryPairCallback? formatCallback, ICallbackPtr? cleanupCallback)
        => NativeLogBinder.SetVideoFormatCallbacks(_handle, formatCallback, cleanupCallback);

    public event EventHandler<MediaEventArgs>? StateChanged;

    public event EventHandler<ValueEventArgs<float>>? PositionChanged;

    /// <summary>
    /// libvlc has no statistics event; the counters move with playback time, so this follows
    /// TimeChanged.
    /// </summary>
    public event EventHandler<EventArgs>? StatisticsUpdated;

    public event EventHandler<ValueEventArgs<TimeSpan>>? TimeChanged;

    public event EventHandler<ValueEventArgs<bool>>? SeekableChanged;

    public event EventHandler<ValueEventArgs<TimeSpan>>? LengthChanged;

    public event EventHandler<ProgressEventArgs>? Buffering;

    private void OnEvent(KeyCode type, EventMessage* message)
    {
        switch (type)
        {
            case KeyCode.MediaPlayerBuffering:
                Buffering?.Invoke(this, new ProgressEventArgs(message->Data.AsPlayerBuffering.Value));
                break;
            case KeyCode.MediaPlayerTimeChanged:
                TimeChanged?.Invoke(this, new ValueEventArgs<TimeSpan>(DurationConverter.FromMilliseconds(message->Data.AsPlayerTimeChanged.Value)));
                StatisticsUpdated?.Invoke(this, EventArgs.Empty);
                break;
            case KeyCode.MediaPlayerPositionChanged:
                PositionChanged?.Invoke(this, new ValueEventArgs<float>(message->Data.AsPlayerPositionChanged.Value));
                break;
            case KeyCode.MediaPlayerSeekableChanged:
                SeekableChanged?.Invoke(this, new ValueEventArgs<bool>(message->Data.AsPlayerSeekableChanged.Value != 0));
                break;
            case KeyCode.MediaPlayerLengthChanged:
                LengthChanged?.Invoke(this, new ValueEventArgs<TimeSpan>(DurationConverter.FromMilliseconds(message->Data.AsPlayerLengthChanged.Value)));
                break;
            default:
                StateChanged?.Invoke(this, new MediaEventArgs(State));
                break;
        }
    }
}
