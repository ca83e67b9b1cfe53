/// <summary>
/// A video track with its frame size and sample aspect ratio, read from the native video block
/// (Metrics).
/// </summary>
internal class VideoTrackInfo : Track
{
    public unsafe VideoTrackInfo(Frame* track)
        : base(track)
    {
        var video = track->Extent.AsLayer;
        Height = video->MinX;
        Width = video->MinY;
        SarNum = video->MaxX;
        SarDen = video->MaxY;
    }

    public uint Width { get; }
    public uint Height { get; }
    public uint SarNum { get; }
    public uint SarDen { get; }
}
