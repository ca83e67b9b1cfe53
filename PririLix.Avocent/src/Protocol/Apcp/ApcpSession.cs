/*
 * Requests and reads an APCP session ID. The request is a 16-byte frame with only its header set.
 * The reply must be an APCP frame of ResponseType that is exactly 16 bytes long. The session ID is
 * the big-endian 32-bit value in its last four bytes.
 */
using System.Buffers.Binary;

namespace PririLix.Avocent.Protocol.Apcp;

internal readonly record struct ApcpSessionIdResponse(uint SessionId);

internal static class ApcpSessionIdCodec
{

    internal const ushort RequestType = 0x0102;
    internal const ushort ResponseType = 0x8102;
    internal const int MessageLength = 16;


    internal static byte[] BuildRequest()
    {
        byte[] message = new byte[MessageLength];
        AvocentFrameCodec.WriteApcpHeader(message, totalLength: message.Length, messageType: RequestType);
        return message;
    }


    internal static ApcpSessionIdResponse ParseResponse(ReadOnlySpan<byte> source)
    {
        AvocentFrame frame = AvocentFrameCodec.ReadRequired(source);
        if (frame.Family != AvocentProtocolFamily.Apcp)
        {
            throw new AvocentProtocolException(AvocentProtocolError.UnexpectedFamily, "expected an APCP session ID response");
        }

        if (frame.MessageType != ResponseType)
        {
            throw new AvocentProtocolException(AvocentProtocolError.UnexpectedType, $"expected APCP message 0x{ResponseType:X4}, received 0x{frame.MessageType:X4}");
        }

        // The exact size check keeps the four-byte read at offset 12 within the declared frame,
        // since 12 + 4 = 16.
        if (frame.TotalLength != MessageLength)
        {
            throw new AvocentProtocolException(AvocentProtocolError.InvalidFixedSize, $"APCP session ID response must be exactly {MessageLength} bytes");
        }

        return new ApcpSessionIdResponse(
            BinaryPrimitives.ReadUInt32BigEndian(source.Slice(12)));
    }
}
