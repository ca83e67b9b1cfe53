/// <summary>
/// The track array of a media, copied into Track items; video tracks become VideoTrackInfo.
/// </summary>
internal unsafe class TrackEnumerator : NativeArray2<Track, Frame>
{
    public TrackEnumerator(Frame** tracks, uint count)
        : base(tracks, count)
    {
    }

    protected override Track CreateItem(Frame* item)
        => item->Kind == Offset2.One && item->Extent.AsLayer != null ? new VideoTrackInfo(item) : new Track(item);

    protected override void ReleaseArray(Frame** array) => NativeLogBinder.ReleaseTracks(array, (uint)Count);
}
