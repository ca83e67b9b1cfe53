/*
 * Validates an AVSP video message and splits it into its dimensions, a flags byte and the frame
 * data. The frame must carry a BEEF or VIDS signature, one of four video message types, a total
 * length of at least 20 and the DeadBeefMarker value at offset 8. Each failed check throws an
 * AvocentProtocolException with its own error code. Everything from byte 20 up to the total length
 * is copied out as the payload.
 */
using System.Buffers.Binary;

namespace PririLix.Avocent.Protocol.Avsp;

internal readonly record struct AvspVideoMessage(
    ushort MessageType,
    ushort Width,
    ushort Height,
    byte RawFlags,
    byte[] Payload)
{
    /// <summary>
    /// Flags keeps any undefined bits as they are. The two properties below each test a single bit
    /// of the raw byte, so one message can be both the start and the end of a frame.
    /// </summary>
    internal AvspVideoFlags Flags => (AvspVideoFlags)RawFlags;
    internal bool IsStartOfFrame =>
        (RawFlags & (byte)AvspVideoFlags.StartOfFrame) != 0;
    internal bool IsEndOfFrame =>
        (RawFlags & (byte)AvspVideoFlags.EndOfFrame) != 0;
}

internal static class AvspVideoCodec
{
    internal const ushort SecondaryDvc15VideoType = 0x0081;
    internal const ushort SecondaryDvc7VideoType = 0x0082;
    internal const ushort SecondaryDvc23VideoType = 0x008A;
    internal const ushort PrimaryDvc7GrayVideoType = 0x8603;
    internal const int MinimumMessageLength = 20;
    private const uint DeadBeefMarker = 0xDEADBEEF;

    internal static AvspVideoMessage Parse(ReadOnlySpan<byte> source)
    {
        var frame = AvocentFrameCodec.ReadRequired(source);
        if (frame.Family != AvocentProtocolFamily.Avsp)
        {
            throw new AvocentProtocolException(
                AvocentProtocolError.UnexpectedFamily,
                "expected an AVSP video message");
        }

        if (frame.Signature != AvocentFrameSignature.Beef &&
            frame.Signature != AvocentFrameSignature.Vids)
        {
            throw new AvocentProtocolException(
                AvocentProtocolError.InvalidVideoSignature,
                "AVSP video message requires BEEF or VIDS, received " +
                    frame.Signature);
        }

        if (!IsVideoType(frame.MessageType))
        {
            throw new AvocentProtocolException(
                AvocentProtocolError.UnexpectedType,
                "expected AVSP video type, received 0x" +
                    frame.MessageType.ToString("X4"));
        }

        if (frame.TotalLength < MinimumMessageLength)
        {
            throw new AvocentProtocolException(
                AvocentProtocolError.InvalidFixedSize,
                "AVSP video message must be at least " +
                    MinimumMessageLength + " bytes");
        }

        var marker = BinaryPrimitives.ReadUInt32BigEndian(source.Slice(8));
        if (marker != DeadBeefMarker)
        {
            throw new AvocentProtocolException(
                AvocentProtocolError.InvalidVideoMarker,
                "AVSP video marker must be 0x" + DeadBeefMarker.ToString("X8") +
                    ", received 0x" + marker.ToString("X8"));
        }

        // Height comes before width on the wire, at offsets 12 and 14, and the flags sit at offset
        // 16. Bytes 17 to 19 are not read.
        var height = BinaryPrimitives.ReadUInt16BigEndian(source.Slice(12));
        var width = BinaryPrimitives.ReadUInt16BigEndian(source.Slice(14));
        var rawFlags = source[16];
        // A total length of 1044 yields a 1024-byte payload, and a total length of exactly 20
        // yields an empty one.
        var frameData = source
            .Slice(MinimumMessageLength, frame.TotalLength - MinimumMessageLength)
            .ToArray();
        return new AvspVideoMessage(
            frame.MessageType,
            width,
            height,
            rawFlags,
            frameData);
    }

    private static bool IsVideoType(ushort messageType) =>
        messageType == SecondaryDvc15VideoType ||
        messageType == SecondaryDvc7VideoType ||
        messageType == SecondaryDvc23VideoType ||
        messageType == PrimaryDvc7GrayVideoType;
}
