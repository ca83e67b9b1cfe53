/// <summary>
/// One elementary stream of a parsed media, read from the native track (Frame). Type tells audio
/// (Neutral), video (Forward) and text (Reverse) apart; video tracks are VideoTrackInfo.
/// </summary>
internal class Track
{
    public unsafe Track(Frame* track)
    {
        Codec = track->Flags;
        Type = (Direction)track->Kind;
        Bitrate = track->Stamp;
    }

    public uint Codec { get; }
    public Direction Type { get; }
    public uint Bitrate { get; }
}
