/*
 * Builds the 68-byte APCP session setup request for a chosen channel and decodes the reply. The
 * reply yields the protocol version, capability flags, channel and keepalive timeout.
 * ParseResponse checks family, message type and minimum length before reading fixed offsets. It
 * then passes the reported capabilities to SelectConnectionType, which picks a connection type by
 * a fixed order of preference.
 */
using System.Buffers.Binary;

namespace PririLix.Avocent.Protocol.Apcp;

internal readonly record struct ApcpSessionSetupResponse(
    byte ProtocolMajor,
    byte ProtocolMinor,
    ApcpCapabilities Capabilities,
    ApcpChannel Channel,
    ushort KeepaliveTimeout,
    ApcpConnectionType ConnectionType);

internal static class ApcpSessionSetupCodec
{

    internal const ushort RequestType = 0x0100;
    internal const ushort ResponseType = 0x8100;
    internal const int RequestLength = 68;
    internal const int MinimumResponseLength = 56;
    private const uint DefaultCapabilities = 0x605;


    internal static byte[] BuildRequest(ApcpChannel channel)
    {
        // Only the two named channels are accepted, because the value is written unchanged as the
        // first body byte.
        if (channel is not ApcpChannel.Primary and not ApcpChannel.Secondary)
        {
            throw new ArgumentOutOfRangeException(nameof(channel));
        }

        byte[] message = new byte[RequestLength];
        AvocentFrameCodec.WriteApcpHeader(message, totalLength: message.Length, messageType: RequestType);
        // The body starts at message offset 12, so body[41] is offset 53 and body[46] is offset
        // 58; bytes not written stay zero.
        Span<byte> body = message.AsSpan(12);
        body[0] = (byte)channel;
        body[1] = 0x02;
        body[2] = 0x29;
        BinaryPrimitives.WriteUInt32BigEndian(body[4..], DefaultCapabilities);
        body[8] = 0x20;
        BinaryPrimitives.WriteUInt16BigEndian(body[41..], 20);
        BinaryPrimitives.WriteUInt16BigEndian(body[44..], 180);
        BinaryPrimitives.WriteUInt16BigEndian(body[46..], 30);
        return message;
    }


    internal static ApcpSessionSetupResponse ParseResponse(ReadOnlySpan<byte> source)
    {
        AvocentFrame frame = AvocentFrameCodec.ReadRequired(source);
        if (frame.Family != AvocentProtocolFamily.Apcp)
        {
            throw new AvocentProtocolException(AvocentProtocolError.UnexpectedFamily, "expected an APCP session setup response");
        }

        if (frame.MessageType != ResponseType)
        {
            throw new AvocentProtocolException(AvocentProtocolError.UnexpectedType, $"expected APCP message 0x{ResponseType:X4}, received 0x{frame.MessageType:X4}");
        }

        // 56 bytes is the smallest frame that holds the last field read, the two-byte value at
        // offset 54 (54 + 2 = 56).
        if (frame.TotalLength < MinimumResponseLength)
        {
            throw new AvocentProtocolException(AvocentProtocolError.InvalidFixedSize, $"APCP session setup response must be at least {MinimumResponseLength} bytes");
        }

        byte channelValue = source[53];
        // The byte is checked before the cast, so an unknown channel raises InvalidField instead
        // of becoming an undefined enum value.
        if (channelValue is not ((byte)ApcpChannel.Primary) and not ((byte)ApcpChannel.Secondary))
        {
            throw new AvocentProtocolException(AvocentProtocolError.InvalidField, $"invalid APCP channel selector {channelValue}");
        }

        ApcpCapabilities capabilities = (ApcpCapabilities)BinaryPrimitives.ReadUInt32BigEndian(source.Slice(14));
        return new ApcpSessionSetupResponse(
            source[12],
            source[13],
            capabilities,
            (ApcpChannel)channelValue,
            BinaryPrimitives.ReadUInt16BigEndian(source.Slice(54)),
            SelectConnectionType(capabilities));
    }


    internal static ApcpConnectionType SelectConnectionType(ApcpCapabilities capabilities)
    {
        // Passes true, so ParseResponse always uses the order that permits clear TCP.
        return SelectConnectionType(capabilities, true);
    }

    internal static ApcpConnectionType SelectConnectionType(
        ApcpCapabilities capabilities,
        bool allowClearTcp)
    {

        // With clear TCP disallowed, certificate TLS comes first and anonymous TLS second. With
        // clear TCP allowed, the order is anonymous TLS, then certificate TLS, then clear TCP. For
        // example, capabilities that hold both TLS flags give CertificateTls when allowClearTcp is
        // false and AnonymousTls when it is true. None means no acceptable mode was advertised.
        if (!allowClearTcp && capabilities.HasFlag(ApcpCapabilities.CertificateTls))
        {

            return ApcpConnectionType.CertificateTls;
        }

        if (capabilities.HasFlag(ApcpCapabilities.AnonymousTls))
        {
            return ApcpConnectionType.AnonymousTls;
        }

        if (capabilities.HasFlag(ApcpCapabilities.CertificateTls))
        {
            return ApcpConnectionType.CertificateTls;
        }

        if (allowClearTcp && capabilities.HasFlag(ApcpCapabilities.ClearTcp))
        {
            return ApcpConnectionType.ClearTcp;
        }

        return ApcpConnectionType.None;
    }
}
