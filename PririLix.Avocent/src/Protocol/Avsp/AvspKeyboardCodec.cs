using System.Buffers.Binary;

namespace PririLix.Avocent.Protocol.Avsp;

internal readonly record struct AvspKeyboardLedStatus(byte Mask);

internal static class AvspKeyboardCodec
{
    // Clean Java ClientKeyEvent path. It carries the low 16 bits of ClientKey.code,
    // so a non-zero RawCode is distinct after truncation and is deliberately not sent.
    internal const ushort RequestType = 512;
    // Neutral status message from the same appliance. Its low three bits describe the
    // firmware's PC-keyboard LED model: Num=1, Caps=2, Scroll=4.
    internal const ushort LedType = 33024;
    internal const int MessageLength = 16;

    /// <summary>
    /// Bytes 12 to 15 stay zero from allocation, giving the all-zero tail the existing comment
    /// describes.
    /// </summary>
    internal static byte[] BuildKeyRequest(ushort keyCode, bool isDown)
    {
        var bytes = new byte[MessageLength];
        AvocentFrameCodec.WriteAvspHeader(bytes, bytes.Length, RequestType);
        bytes[8] = 0; // USB keyboard; Java activeForVirtualMedia is false in this path.
        // Java wire is Pressed=0, Released=1 and KeyCode is a big-endian U16.
        bytes[9] = (byte)(isDown ? 0 : 1);
        BinaryPrimitives.WriteUInt16BigEndian(bytes.AsSpan(10), keyCode);
        // The captured request is fully zero after this fixed fields. Java advances
        // but never writes the next three message-sequencer bytes.
        return bytes;
    }

    internal static AvspKeyboardLedStatus ParseLedStatus(ReadOnlySpan<byte> source)
    {
        var frame = AvocentFrameCodec.ReadRequired(source);
        if (frame.Family != AvocentProtocolFamily.Avsp)
            throw new AvocentProtocolException(AvocentProtocolError.UnexpectedFamily, "expected an AVSP keyboard LED status message");
        if (frame.MessageType != LedType)
            throw new AvocentProtocolException(AvocentProtocolError.UnexpectedType, $"expected AVSP message 0x{LedType:X4}, received 0x{frame.MessageType:X4}");
        if (frame.TotalLength != MessageLength)
            throw new AvocentProtocolException(AvocentProtocolError.InvalidFixedSize, $"AVSP keyboard LED status must be exactly {MessageLength} bytes");
        // Only byte 8 is kept. The mask is passed on unmasked, so bits above the low three reach
        // the caller.
        return new AvspKeyboardLedStatus(source[8]);
    }
}
