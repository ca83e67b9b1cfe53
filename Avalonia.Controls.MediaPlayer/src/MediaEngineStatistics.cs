/*
 * Copies playback counters from a Media Foundation engine into Avalonia's MediaStatistics shape
 * when the object is constructed, and never refreshes them, so callers build a new instance to
 * read newer values. Only four of the sixteen overrides are filled: bytes downloaded, frames
 * rendered, frames dropped and frames per second. Every other property keeps its default of zero.
 */
using Avalonia.Media;


using Vortice.MediaFoundation;

class MediaEngineStatistics : MediaStatistics
{
    public MediaEngineStatistics(IMFMediaEngineEx engineEx)
    {
        ulong bytesRead = (ulong)engineEx.GetStatistics(MediaEngineStatistic.BytesDownloaded).Value;
        uint displayedPictures = (uint)engineEx.GetStatistics(MediaEngineStatistic.FramesRendered).Value;
        uint lostPictures = (uint)engineEx.GetStatistics(MediaEngineStatistic.FramesDropped).Value;
        float framesPerSecond = (float)engineEx.GetStatistics(MediaEngineStatistic.FramesPerSecond).Value;

        ReadBytes = (int)bytesRead;
        DisplayedPictures = (int)displayedPictures;
        LostPictures = (int)lostPictures;
        FramesPerSecond = framesPerSecond;
    }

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
    public override float? FramesPerSecond { get; }
}
