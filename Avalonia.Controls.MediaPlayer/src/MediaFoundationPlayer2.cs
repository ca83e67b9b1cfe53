/*
 * Wraps a Media Foundation media engine that decodes into DXGI surfaces, and caches its state so
 * property reads don't query the engine. The engine's notify callback refreshes the cached time,
 * duration, volume, video size, buffering and statistics, then re-raises the notification through
 * MediaEventRaised. Setters write to the engine first and then to the cache. Callers pick a source
 * with SetSource2, drive playback with Play2, Pause2 and StepFrame, and copy frames out through
 * TransferFrame. Dispose shuts the engine down and releases any byte stream.
 */
using Avalonia;
using Avalonia.Media;
using SharpGen.Runtime;
using System;
using System.Collections.Generic;
using System.Net;

using Vortice.Direct3D11;
using Vortice.DXGI;
using Vortice.Mathematics;
using Vortice.MediaFoundation;

internal class MediaFoundationPlayer2 : IDisposable
{

    IMFMediaEngine _mediaEngine;
    IMFMediaEngineEx _mediaEngineEx;

    MFByteStream _byteStream;
    private bool _isDisposing;
    private double _duration;
    private double _volume;
    private double _currentTime;
    private bool _isMuted;
    private PixelSize _naturalVideoSize;
    private bool _isVideoAvailable;
    private bool _isSeekable;
    private bool _isBuffering;
    private double _bufferedFraction;
    private MediaEngineStatistics _statistics;

    public MediaFoundationPlayer2(IMFDXGIDeviceManager manager)
    {
        // The class factory is needed only to create the engine, so it is released when the
        // constructor returns.
        using var clazzFactory = new IMFMediaEngineClassFactory();
        // The attributes set the media audio category, a 32-bit BGRA output format and the DXGI
        // device manager, which lets the engine render video frames on that manager's Direct3D
        // device.
        var attr = MediaFactory.MFCreateAttributes(1);
        attr.AudioCategory = Vortice.Multimedia.AudioStreamCategory.Media;
        attr.VideoOutputFormat = Format.B8G8R8A8_UNorm;
        attr.DxgiManager = manager;
        _mediaEngine = clazzFactory.CreateInstance(
            MediaEngineCreateFlags.None,
            attr,
            OnNotifyCallback);

        // The extended interface supplies Shutdown, Seekable, Buffered and the byte-stream source
        // used below. With AutoPlay off, loading a source does not start playback until Play2 is
        // called.
        _mediaEngineEx = _mediaEngine.QueryInterface<IMFMediaEngineEx>();
        _mediaEngineEx.AutoPlay = false;
    }

    /// <summary>
    /// Exceptions thrown while updating the cache, or inside a MediaEventRaised handler, are logged
    /// and not rethrown to the engine. args stays null except for errors, and a plain
    /// MediaEngineEventArgs is raised in its place.
    /// </summary>
    private void OnNotifyCallback(MediaEngineEvent mediaEvent, nuint param1, int param2)
    {
        MediaEngineEventArgs args = null;

        try
        {
            switch (mediaEvent)
            {
                case MediaEngineEvent.Error:
                    // For errors, param1 carries the MediaEngineErr code and param2 the HRESULT.
                    // The generic message shows both. The cases below swap in plainer text for
                    // aborts and for four known source HRESULTs, and any other value keeps the
                    // generic text.
                    var error = (MediaEngineErr)(int)param1;
                    var message = $"MediaFoundation error: {error} (HRESULT 0x{(uint)param2:X8})";

                    switch (error)
                    {
                        case MediaEngineErr.Aborted:
                            message = "Media loading was aborted";
                            break;
                        case MediaEngineErr.SrcNotSupported:
                            switch ((uint)param2)
                            {
                                case 0xC00D001A:
                                    message = "Source uri was not found";
                                    break;
                                case 0xC00D0035:
                                    message = "Source host could not be accessed";
                                    break;
                                case 0xC00D36C3:
                                    message = "The source uri provided is invalid";
                                    break;
                                case 0xC00D36C4:
                                    message = "Unsupported source format";
                                    break;
                            }
                            break;
                    }

                    args = new MediaEngineErrorEventArgs(mediaEvent, message, error, param2);

                    break;
                case MediaEngineEvent.Progress:
                    _bufferedFraction = CalculateBufferedFraction();
                    break;
                case MediaEngineEvent.LoadedMetadata:
                    // Loaded metadata seeds the cache from the new media. The video size is read
                    // only when video exists, so audio-only media keep the previous size.
                    _currentTime = _mediaEngineEx.CurrentTime;
                    _duration = _mediaEngineEx.Duration;
                    _volume = _mediaEngineEx.Volume;
                    _isMuted = _mediaEngineEx.Muted;

                    _isVideoAvailable = _mediaEngineEx.HasVideo();
                    if (_isVideoAvailable)
                    {
                        _naturalVideoSize = new PixelSize(_mediaEngineEx.NativeVideoSize.Width, _mediaEngineEx.NativeVideoSize.Height);
                    }
                    break;
                case MediaEngineEvent.TimeUpdate:
                    _currentTime = _mediaEngineEx.CurrentTime;
                    // Statistics are snapshotted on each time update for video only; audio-only
                    // media report null statistics.
                    if (_isVideoAvailable)
                    {
                        _statistics = new MediaEngineStatistics(_mediaEngineEx);
                    }
                    else
                    {
                        _statistics = null;
                    }
                    break;
                case MediaEngineEvent.RateChange:
                    _playbackRate = _mediaEngineEx.PlaybackRate;
                    break;
                case MediaEngineEvent.DurationChange:
                    _duration = _mediaEngineEx.Duration;
                    break;
                case MediaEngineEvent.VolumeChange:
                    _volume = _mediaEngineEx.Volume;
                    _isMuted = _mediaEngineEx.Muted;
                    break;
                case MediaEngineEvent.BufferingStarted:
                    _isBuffering = true;
                    _bufferedFraction = CalculateBufferedFraction();
                    break;
                case MediaEngineEvent.BufferingEnded:
                    _isBuffering = false;
                    _bufferedFraction = CalculateBufferedFraction();
                    break;
                case MediaEngineEvent.CanPlay:
                    // The returned time-range collection is released after the check, and any
                    // non-empty range marks the media as seekable.
                    using (var seekable = _mediaEngineEx.Seekable)
                    {
                        _isSeekable = seekable.Length > 0;
                    }
                    break;
                case MediaEngineEvent.FormatChange:
                    _currentTime = _mediaEngineEx.CurrentTime;
                    _duration = _mediaEngineEx.Duration;
                    _isVideoAvailable = _mediaEngineEx.HasVideo();
                    if (_isVideoAvailable)
                    {
                        _naturalVideoSize = new PixelSize(_mediaEngineEx.NativeVideoSize.Width, _mediaEngineEx.NativeVideoSize.Height);
                    }
                    break;
            }

            // Forwarding happens after the cache update, so handlers that read properties see the
            // values from this notification.
            MediaEventRaised?.Invoke(this, args ?? new MediaEngineEventArgs(mediaEvent));
        }
        catch (Exception ex) 
        {
            MediaPlayerLogDispatcher.Log(Avalonia.Logging.LogEventLevel.Error,
                "MFPlayer",
                $"Unhandled exception while processing {mediaEvent}.",
                "MediaFoundation", ex,
                new Dictionary<string, string?>(StringComparer.Ordinal)
                {
                    [nameof(MediaEngineEvent)] = mediaEvent.ToString()
                });
        }
    }

    public event EventHandler<MediaEngineEventArgs> MediaEventRaised;
    public double CurrentTime
    {
        get => _currentTime;
        set
        {
            // The cache is set at once, so readers see the requested position until the next
            // TimeUpdate replaces it with the engine's value.
            _mediaEngine.CurrentTime = value;
            _currentTime = value;
        }
    }
    public double Volume
    {
        get => _volume;
        set
        {
            _mediaEngine.Volume = value;
            _volume = value;
        }
    }
    public double PlaybackRate
    {
        get => _playbackRate;
        set
        {
            _mediaEngine.PlaybackRate = value;
            _playbackRate = value;
        }
    }
    public PixelSize VideoSize => _naturalVideoSize;
    public TimeSpan? Duration
    {
        get
        {
            // Media with no fixed length report positive infinity, which is exposed as null.
            if (_duration != double.PositiveInfinity)
            {
                return TimeSpan.FromSeconds(_duration);
            }
            return null;
        }
    }
    public bool IsVideoFrameReady
    {
        get
        {
            // Result.Ok means the engine has a new frame to transfer. Any other result, or a null
            // engine after Dispose, gives false.
            return _mediaEngine?.OnVideoStreamTick_(out _) == Result.Ok;
        }
    }
    bool loop;
    public bool Loop
    {
        get => loop;
        set
        {
            _mediaEngine.Loop = value;
            loop = value;
        }
    }
    public bool Muted
    {
        get => _isMuted;
        set
        {
            _mediaEngine.Muted = value;
            _isMuted = value;
        }
    }
    private double _playbackRate;

    public MediaStatistics Statistics
    {
        get
        {
            // After Dispose has started, null is returned even when a snapshot is still cached.
            return _isDisposing ? null : _statistics;
        }
    }

    public bool CanSeek => _isSeekable;
    public bool HasVideo2 => _isVideoAvailable;
    public bool IsBuffering => _isBuffering;
    public double BufferedFraction => _bufferedFraction;

    public void Dispose()
    {
        _isDisposing = true;
        // Shutdown runs once, through the extended interface when it exists and otherwise through
        // the base engine. Both references are then released and cleared, so a second Dispose only
        // repeats null-conditional no-ops.
        var engineShutDown = _mediaEngineEx != null;
        _mediaEngineEx?.Shutdown();
        _mediaEngineEx?.Dispose();
        _mediaEngineEx = null;
        if (!engineShutDown)
            _mediaEngine?.Shutdown();
        _mediaEngine?.Dispose();
        _mediaEngine = null;
        _byteStream?.Dispose();
        _byteStream = null;
    }

    public void Pause2()
    {
        _mediaEngineEx?.Pause();
    }

    public void Play2()
    {
        _mediaEngine?.Play();
    }

    public void PauseAndRewind()
    {
        _mediaEngine?.Pause();
        // Seeking goes through CurrentTime, so the cached position is reset to zero as well.
        CurrentTime = 0;
    }

    public double CalculateBufferedFraction()
    {
        // Example: buffered ranges 0–10 s and 20–25 s in a 60 s clip sum to 15 s, giving 0.25. A
        // zero duration returns 0. An infinite one makes Duration null, passes this check, and the
        // division yields 0.
        if (Duration == TimeSpan.Zero)
        {
            return 0;
        }

        using var buff = _mediaEngineEx.Buffered;
        double bufferedDuration = 0;

        for (var i = 0; i < buff.Length; i++)
        {
            double start = buff.GetStart(i);
            double end = buff.GetEnd(i);
            bufferedDuration += (end - start);
        }

        return Math.Round(bufferedDuration / _duration, 3);
    }

    public void TransferFrame(IDXGISurface surface, PixelSize destSize)
    {
        // Copies the engine's current frame into the surface, targeting a rectangle of destSize;
        // nothing happens once the engine is released.
        _mediaEngine?.TransferVideoFrame(surface, default, new RectI(destSize.Width, destSize.Height), default);
    }

    public void SetSource2(Avalonia.Media.MediaSource source)
    {
        Pause2();

        // The using captures the previous byte stream at this point and disposes it when the block
        // ends, so a new stream assigned inside is not disposed.
        using (_byteStream)
        {
            _byteStream = null;

            switch (source)
            {
                case UriSource uri:
                    // Percent escapes are decoded before the engine sees the string; for example,
                    // %20 becomes a space.
                    var url = Uri.UnescapeDataString(uri.Source.OriginalString);
                    _mediaEngineEx?.SetSource(url);
                    _mediaEngineEx?.Load();
                    break;
                case StorageFileSource file:
                    var filePath = file.Source.Path?.ToString();

                    // A file with a path is loaded by path. A file without one is opened, blocking
                    // on the async call, and wrapped in a byte stream.
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        _mediaEngineEx?.SetSource(Uri.UnescapeDataString(filePath));
                        _mediaEngineEx?.Load();
                    }
                    else
                    {
                        _byteStream = new MFByteStream(
                            file.Source.OpenReadAsync().GetAwaiter().GetResult(),
                            false);
                        _mediaEngineEx?.SetSourceFromByteStream(_byteStream, "1");
                    }
                    break;
                case StreamSource stream:
                    // The wrapper is kept in _byteStream so that the next source change or Dispose
                    // releases it.
                    _byteStream = new MFByteStream(
                        stream.TargetStream,
                        false);
                    _mediaEngineEx?.SetSourceFromByteStream(_byteStream, "1");
                    break;
            }
        }
    }

    public void StepFrame()
    {
        // true requests a step forward.
        _mediaEngineEx?.FrameStep(true);
    }
}
