/*
 * A MediaStatistics whose counters, rates and byte totals are getter-only auto-properties that are
 * never assigned, so every int and float reads as 0 and FramesPerSecond reads as null.
 */
using Avalonia.Media;

internal class NullMediaStatistics : MediaStatistics
{
    public override int ReadBytes { get; }
    public override float InputBitRate { get; }
    public override int DemuxReadBytes { get; }
    public override float DemuxBitRate { get; }
    public override int DemuxCorrupted { get; }
    public override int DemuxDiscontinuity { get; }
    public override int DecodedVideo { get; }
    public override int DecodedAudio { get; }
    public override int DisplayedPictures { get; }
    public override int LostPictures { get; }
    public override int PlayedAudioBuffers { get; }
    public override int LostAudioBuffers { get; }
    public override int SentPackets { get; }
    public override int SentBytes { get; }
    public override float SendBitRate { get; }
    /// <summary>
    /// Nullable, so unlike the other properties it reports null rather than 0.
    /// </summary>
    public override float? FramesPerSecond { get; }
}
