using Avalonia.Media;

/// <summary>
/// Statistics of one libvlc media. Media2 fills the native block in place, so a kept instance
/// shows the values of the latest read.
/// </summary>
internal class MediaStatistics2 : MediaStatistics
{
    internal NativeStatistics a;

    public override int ReadBytes => a.ReadBytes;
    public override float InputBitRate => a.InputBitRate;
    public override int DemuxReadBytes => a.DemuxReadBytes;
    public override float DemuxBitRate => a.DemuxBitRate;
    public override int DemuxCorrupted => a.DemuxCorrupted;
    public override int DemuxDiscontinuity => a.DemuxDiscontinuity;
    public override int DecodedVideo => a.DecodedVideo;
    public override int DecodedAudio => a.DecodedAudio;
    public override int DisplayedPictures => a.DisplayedPictures;
    public override int LostPictures => a.LostPictures;
    public override int PlayedAudioBuffers => a.PlayedAudioBuffers;
    public override int LostAudioBuffers => a.LostAudioBuffers;
    public override int SentPackets => a.SentPackets;
    public override int SentBytes => a.SentBytes;
    public override float SendBitRate => a.SendBitRate;
    public override float? FramesPerSecond => null;
}

/// <summary>
/// libvlc_media_stats_t, field for field.
/// </summary>
internal struct NativeStatistics
{
    public int ReadBytes;
    public float InputBitRate;
    public int DemuxReadBytes;
    public float DemuxBitRate;
    public int DemuxCorrupted;
    public int DemuxDiscontinuity;
    public int DecodedVideo;
    public int DecodedAudio;
    public int DisplayedPictures;
    public int LostPictures;
    public int PlayedAudioBuffers;
    public int LostAudioBuffers;
    public int SentPackets;
    public int SentBytes;
    public float SendBitRate;
}
