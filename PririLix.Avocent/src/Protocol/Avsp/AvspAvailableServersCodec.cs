/*
 * Decodes the AVSP available-servers reply into an array of server entries. ParseResponse frames
 * the buffer through AvocentFrameCodec.ReadRequired and checks the family, message type and
 * minimum size. It then walks the payload with one shared offset that ReadUInt16 and ReadBytes
 * advance. Each entry is a 16-bit status word followed by a length-prefixed ID and a
 * length-prefixed name. Any shortfall or leftover byte raises InvalidField.
 */
using System.Buffers.Binary;

namespace PririLix.Avocent.Protocol.Avsp;

internal readonly record struct AvspAvailableServer(
    ushort PackedStatusAndPower,
    byte[] Id,
    byte[] Name)
{
    /// <summary>
    /// Status is the low two bits and PowerState is bit 5, giving 0 or 1. For example, 0x0022
    /// yields Status 2 and PowerState 1.
    /// </summary>
    internal byte Status => unchecked((byte)(PackedStatusAndPower & 0x0003));
    internal ushort PowerState => unchecked((ushort)((PackedStatusAndPower & 0x0020) >> 5));
}

internal readonly record struct AvspAvailableServersResponse(
    AvspAvailableServer[] Servers);

internal static class AvspAvailableServersCodec
{
    internal const ushort ResponseType = 0x8430;
    /// <summary>
    /// This is the 8-byte AVSP header plus the 2-byte server count.
    /// </summary>
    internal const int MinimumResponseLength = 10;
    /// <summary>
    /// The smallest entry holds three 2-byte fields (status, ID length and name length) with an
    /// empty ID and name.
    /// </summary>
    private const int MinimumServerLength = 6;

    internal static AvspAvailableServersResponse ParseResponse(ReadOnlySpan<byte> source)
    {
        var frame = AvocentFrameCodec.ReadRequired(source);
        if (frame.Family is not AvocentProtocolFamily.Avsp)
            throw new AvocentProtocolException(AvocentProtocolError.UnexpectedFamily, "expected an AVSP available servers response");
        if (frame.MessageType != ResponseType)
        {
            throw new AvocentProtocolException(
                AvocentProtocolError.UnexpectedType,
                $"expected AVSP message 0x{ResponseType:X4}, received 0x{frame.MessageType:X4}");
        }
        if (frame.TotalLength < MinimumResponseLength)
        {
            throw new AvocentProtocolException(
                AvocentProtocolError.InvalidFixedSize,
                $"AVSP available servers response must be at least {MinimumResponseLength} bytes");
        }

        // Slicing by the frame's own lengths ignores any bytes that follow the frame in source.
        var payload = source.Slice(frame.HeaderLength, frame.PayloadLength);
        var offset = 0;
        var count = ReadUInt16(payload, ref offset, "server count");
        // The count is rejected before the array is allocated. For example, 20 remaining bytes fit
        // at most 3 servers, so a short payload cannot request 65535 entries.
        if (count > (payload.Length - offset) / MinimumServerLength)
        {
            throw InvalidField(
                $"AVSP available servers count {count} cannot fit in the {payload.Length - offset}-byte payload");
        }

        var servers = new AvspAvailableServer[count];
        for (var index = 0; index < servers.Length; index++)
        {
            var status = ReadUInt16(payload, ref offset, $"server {index} status");

            var idLength = ReadUInt16(payload, ref offset, $"server {index} ID length");
            // ID and name are copied out so the result does not alias the source buffer.
            var id = ReadBytes(payload, ref offset, idLength, $"server {index} ID");

            var nameLength = ReadUInt16(payload, ref offset, $"server {index} name length");
            var name = ReadBytes(payload, ref offset, nameLength, $"server {index} name");

            servers[index] = new(status, id, name);
        }

        // The payload must be consumed exactly; leftover bytes count as malformed.
        if (offset != payload.Length)
        {
            throw InvalidField(
                $"AVSP available servers payload has {payload.Length - offset} trailing bytes after {count} servers");
        }

        return new(servers);
    }

    private static ushort ReadUInt16(ReadOnlySpan<byte> payload, ref int offset, string field)
    {
        // Comparing the remaining byte count avoids computing offset plus 2.
        if (payload.Length - offset < sizeof(ushort))
            throw InvalidField($"AVSP available servers {field} is truncated");

        var value = BinaryPrimitives.ReadUInt16BigEndian(payload[offset..]);
        offset += sizeof(ushort);
        return value;
    }

    private static byte[] ReadBytes(
        ReadOnlySpan<byte> payload,
        ref int offset,
        int length,
        string field)
    {
        if (length > payload.Length - offset)
        {
            throw InvalidField(
                $"AVSP available servers {field} length {length} exceeds the {payload.Length - offset} remaining bytes");
        }

        var value = payload.Slice(offset, length).ToArray();
        offset += length;
        return value;
    }

    private static AvocentProtocolException InvalidField(string message)
        => new(AvocentProtocolError.InvalidField, message);
}
