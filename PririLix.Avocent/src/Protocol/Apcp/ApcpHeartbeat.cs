/*
 * Builds the APCP heartbeat request and checks its reply. The request is a bare 20-byte frame
 * whose only content is the header written by AvocentFrameCodec. The reply must be an APCP frame
 * of ResponseType before its payload is copied out.
 */
namespace PririLix.Avocent.Protocol.Apcp;

internal readonly record struct ApcpHeartbeatResponse(byte[] Payload);

internal static class ApcpHeartbeatCodec
{

    internal const ushort RequestType = 0x0400;
    internal const ushort ResponseType = 0x8400;
    internal const int RequestLength = 20;


    internal static byte[] BuildRequest()
    {
        // The new array starts zeroed, so any byte the header writer does not set goes out as
        // zero.
        byte[] message = new byte[RequestLength];
        AvocentFrameCodec.WriteApcpHeader(message, totalLength: message.Length, messageType: RequestType);
        return message;
    }


    internal static ApcpHeartbeatResponse ParseResponse(ReadOnlySpan<byte> source)
    {
        AvocentFrame frame = AvocentFrameCodec.ReadRequired(source);
        if (frame.Family != AvocentProtocolFamily.Apcp)
        {
            throw new AvocentProtocolException(AvocentProtocolError.UnexpectedFamily, "expected an APCP heartbeat response");
        }

        if (frame.MessageType != ResponseType)
        {
            throw new AvocentProtocolException(AvocentProtocolError.UnexpectedType, $"expected APCP message 0x{ResponseType:X4}, received 0x{frame.MessageType:X4}");
        }

        // ToArray copies the payload, so the result does not refer to the caller's buffer after it
        // is reused.
        return new ApcpHeartbeatResponse(source.Slice(frame.HeaderLength, frame.PayloadLength).ToArray());
    }
}
