namespace Avalonia.Media;

 // Source: VLC Statistics https://wiki.videolan.org/LibVLC_SampleCode_Common/
 public abstract class MediaStatistics
{
    /// <summary>
    /// Number of bytes read
    /// </summary>
    public abstract int ReadBytes { get; }

    /// <summary>
    /// Input bitrate
    /// </summary>
    public abstract float InputBitRate { get; }

    /// <summary>
    /// Number of demuxed bytes read
    /// </summary>
    public abstract int DemuxReadBytes { get; }

    /// <summary>
    /// Demux bitrate
    /// </summary>
    public abstract float DemuxBitRate { get; }

    /// <summary>
    /// Get corrupted data packets from the demuxer (dropped or skipped)
    /// </summary>
    public abstract int DemuxCorrupted { get; }

    /// <summary>
    /// >Get discontinuities from the demuxer
    /// </summary>
    public abstract int DemuxDiscontinuity { get; }

    /// <summary>
    /// Number of video blocks fully decoded from the decoders
    /// </summary>
    public abstract int DecodedVideo { get; }

    /// <summary>
    /// Number of audio blocks decoded from the decoders
    /// </summary>
    public abstract int DecodedAudio { get; }

    /// <summary>
    /// Get displayed pictures
    /// </summary>
    public abstract int DisplayedPictures { get; }

    /// <summary>
    /// Get lost pictures
    /// </summary>
    public abstract int LostPictures { get; }

    /// <summary>
    /// Get played audio buffers (the output already playing them, probably in progress)
    /// </summary>
    public abstract int PlayedAudioBuffers { get; }

    /// <summary>
    /// Get lost audio buffers
    /// </summary>
    public abstract int LostAudioBuffers { get; }

    /// <summary>
    /// Number of packet sent (Only works with the stream output)
    /// </summary>
    public abstract int SentPackets { get; }

    /// <summary>
    /// Number of bytes sent (Only works with the stream output)
    /// </summary>
    public abstract int SentBytes { get; }

    /// <summary>
    /// Send bitrate (Only works with the stream output)
    /// </summary>
    public abstract float SendBitRate { get; }

    /// <summary>
    /// Frame rate (might be null if not available)
    /// </summary>
    public abstract float? FramesPerSecond { get; }
}
