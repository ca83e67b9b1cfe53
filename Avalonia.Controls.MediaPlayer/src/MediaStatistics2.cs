using Avalonia.Media;

/// <summary>
/// Statistics of one libvlc media. Media2 fills the native block in place, so a kept instance
/// shows the values of the latest read.
/// </summary>
internal class MediaStatistics2 : MediaStatistics
{
    internal NativeStatistics Native;

    public override int ReadBytes => Native.ReadBytes;
    public override float InputBitRate => Native.InputBitRate;
    public override int DemuxReadBytes => Native.DemuxReadBytes;
    public override float DemuxBitRate => Native.DemuxBitRate;
    public override int DemuxCorrupted => Native.DemuxCorrupted;
    public override int DemuxDiscontinuity => Native.DemuxDiscontinuity;
    public override int DecodedVideo => Native.DecodedVideo;
    public override int DecodedAudio => Native.DecodedAudio;
    public override int DisplayedPictures => Native.DisplayedPictures;
    public override int LostPictures => Native.LostPictures;
    public override int PlayedAudioBuffers => Native.PlayedAudioBuffers;
    public override int LostAudioBuffers => Native.LostAudioBuffers;
    public override int SentPackets => Native.SentPackets;
    public override int SentBytes => Native.SentBytes;
    public override float SendBitRate => Native.SendBitRate;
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
