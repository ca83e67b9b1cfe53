/*
 * Read-only snapshot of video status: reason and detail bytes, frame width, height and color
 * depth.
 */
namespace PririLix.Avocent;

public sealed class AvocentVideoStatus
{
    internal AvocentVideoStatus(byte rawReason, byte rawDetail, ushort width, ushort height, byte colorDepth)
    {
        RawReason = rawReason;
        RawDetail = rawDetail;
        // The raw bytes are kept as well, because Reason and Detail become null when a byte is not
        // a defined member of its enum.
        Reason = Enum.IsDefined(typeof(AvocentVideoStopReason), rawReason) ? (AvocentVideoStopReason)rawReason : null;
        Detail = Enum.IsDefined(typeof(AvocentVideoStopDetail), rawDetail) ? (AvocentVideoStopDetail)rawDetail : null;
        Width = width;
        Height = height;
        ColorDepth = colorDepth;
    }

    public AvocentVideoStopReason? Reason { get; }

    public AvocentVideoStopDetail? Detail { get; }

    public byte RawReason { get; }

    public byte RawDetail { get; }

    public ushort Width { get; }

    public ushort Height { get; }

    public byte ColorDepth { get; }
}
