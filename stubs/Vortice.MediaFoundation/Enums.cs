// Stand-in for Vortice.MediaFoundation's enums (Media Foundation's MF_MEDIA_ENGINE_* values): the members the
// Windows media backend names.
namespace Vortice.MediaFoundation
{
    public enum MediaEngineEvent
    {
        Progress = 2,
        Error = 5,
        Play = 8,
        Pause = 9,
        LoadedMetadata = 10,
        Playing = 13,
        CanPlay = 14,
        Seeked = 17,
        TimeUpdate = 18,
        Ended = 19,
        RateChange = 20,
        DurationChange = 21,
        VolumeChange = 22,
        FormatChange = 1000,
        BufferingStarted = 1005,
        BufferingEnded = 1006,
    }

    public enum MediaEngineErr
    {
        NoError = 0,
        Aborted = 1,
        Network = 2,
        Decode = 3,
        SrcNotSupported = 4,
        Encrypted = 5,
    }

    public enum MediaEngineStatistic
    {
        FramesRendered = 0,
        FramesDropped = 1,
        BytesDownloaded = 2,
        FramesPerSecond = 4,
    }

    [Flags]
    public enum MediaEngineCreateFlags
    {
        None = 0,
    }
}

