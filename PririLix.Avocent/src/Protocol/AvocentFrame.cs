/*
 * Reads and writes the headers of two framing families, APCP and AVSP, which are told apart by a
 * big-endian 4-byte signature at the start of the buffer. TryRead picks a family-specific reader
 * from the signature. The reader returns false while more bytes are needed and throws
 * AvocentProtocolException on malformed headers. ReadRequired turns that false into a
 * truncated-frame error. APCP uses a 12-byte header with a 32-bit length, a type and a version.
 * AVSP uses an 8-byte header with a type and a 16-bit length, and the writers mirror both layouts.
 */
using System.Buffers.Binary;

namespace PririLix.Avocent.Protocol;

internal readonly record struct AvocentFrame(
    AvocentProtocolFamily Family,
    AvocentFrameSignature Signature,
    int TotalLength,
    int HeaderLength,
    ushort MessageType,
    ushort Version)
{
    /// <summary>
    /// The readers reject lengths below the header size, so this is never negative for a decoded
    /// frame; a default frame gives 0.
    /// </summary>
    internal int PayloadLength => TotalLength - HeaderLength;
}

internal static class AvocentFrameCodec
{
    internal const int ApcpHeaderLength = 12;
    internal const int AvspHeaderLength = 8;
    /// <summary>
    /// This cap also keeps the checked int cast in TryReadApcp from ever overflowing.
    /// </summary>
    internal const int MaximumApcpFrameLength = 1_048_576;
    /// <summary>
    /// This version is stamped into every written APCP header, but reads only report the received
    /// value and never compare it.
    /// </summary>
    internal const ushort ApcpVersion = 0x0102;

    private const uint ApcpSignature = 0x4150_4350;
    private const uint BeefSignature = 0x4245_4546;
    private const uint VidsSignature = 0x5649_4453;

    internal static bool TryRead(ReadOnlySpan<byte> source, out AvocentFrame frame, out int consumed)
    {
        frame = default;
        consumed = 0;

        // With fewer than four bytes the signature cannot be known yet, so this reports incomplete
        // rather than invalid.
        if (source.Length < sizeof(uint))
            return false;

        var raw = BinaryPrimitives.ReadUInt32BigEndian(source);
        // An unknown signature throws instead of returning false, so callers must hand in a buffer
        // that starts on a frame boundary.
        return raw switch
        {
            ApcpSignature => TryReadApcp(source, out frame, out consumed),
            BeefSignature => TryReadAvsp(source, AvocentFrameSignature.Beef, out frame, out consumed),
            VidsSignature => TryReadAvsp(source, AvocentFrameSignature.Vids, out frame, out consumed),
            0 => TryReadAvsp(source, AvocentFrameSignature.LegacyZero, out frame, out consumed),
            _ => throw new AvocentProtocolException(
                AvocentProtocolError.InvalidSignature,
                $"unknown Avocent frame signature 0x{raw:X8}"),
        };
    }

    /// <summary>
    /// Trailing bytes beyond the frame are ignored because the consumed count is discarded.
    /// </summary>
    internal static AvocentFrame ReadRequired(ReadOnlySpan<byte> source)
    {
        if (!TryRead(source, out var frame, out _))
        {
            throw new AvocentProtocolException(
                AvocentProtocolError.TruncatedFrame,
                "incomplete Avocent frame");
        }

        return frame;
    }

    /// <summary>
    /// Writes only the header, and totalLength includes it; for example, a 20-byte payload needs
    /// totalLength 32, with the payload placed from byte 12.
    /// </summary>
    internal static void WriteApcpHeader(
        Span<byte> destination, int totalLength, ushort messageType)
    {
        if (destination.Length < ApcpHeaderLength)
            throw new ArgumentException("destination is shorter than the APCP header", nameof(destination));
        if (totalLength < ApcpHeaderLength || totalLength > MaximumApcpFrameLength)
            throw new ArgumentOutOfRangeException(nameof(totalLength));

        BinaryPrimitives.WriteUInt32BigEndian(destination, ApcpSignature);
        // The range check above keeps this cast lossless.
        BinaryPrimitives.WriteUInt32BigEndian(destination[4..], unchecked((uint)totalLength));
        BinaryPrimitives.WriteUInt16BigEndian(destination[8..], messageType);
        BinaryPrimitives.WriteUInt16BigEndian(destination[10..], ApcpVersion);
    }

    internal static void WriteAvspHeader(
        Span<byte> destination, int totalLength, ushort messageType)
    {
        if (destination.Length < AvspHeaderLength)
            throw new ArgumentException("destination is shorter than the AVSP header", nameof(destination));
        // AVSP lengths travel in 16 bits, which caps a frame at 65535 bytes.
        if (totalLength < AvspHeaderLength || totalLength > ushort.MaxValue)
            throw new ArgumentOutOfRangeException(nameof(totalLength));

        // Only the Beef signature is ever written; Vids and zero are accepted on read only.
        BinaryPrimitives.WriteUInt32BigEndian(destination, BeefSignature);
        // In AVSP the type comes before the length, which is the reverse of the APCP order.
        BinaryPrimitives.WriteUInt16BigEndian(destination[4..], messageType);
        BinaryPrimitives.WriteUInt16BigEndian(destination[6..], unchecked((ushort)totalLength));
    }

    private static bool TryReadApcp(
        ReadOnlySpan<byte> source,
        out AvocentFrame frame,
        out int consumed)
    {
        frame = default;
        consumed = 0;
        if (source.Length < ApcpHeaderLength)
            return false;

        var totalLength = BinaryPrimitives.ReadUInt32BigEndian(source[4..]);
        // The length counts the header itself, so a smaller value is malformed rather than a
        // reason to wait for more data.
        if (totalLength < ApcpHeaderLength)
        {
            throw new AvocentProtocolException(
                AvocentProtocolError.InvalidLength,
                $"APCP frame length {totalLength} is shorter than its {ApcpHeaderLength}-byte header");
        }
        // The size is checked before waiting for the body, so an oversized claim fails at once
        // instead of buffering data toward it.
        if (totalLength > MaximumApcpFrameLength)
        {
            throw new AvocentProtocolException(
                AvocentProtocolError.FrameTooLarge,
                $"APCP frame length {totalLength} exceeds the {MaximumApcpFrameLength}-byte limit");
        }

        var total = checked((int)totalLength);
        // The header is complete but the body is not. For example, a claimed length of 40 with 30
        // bytes buffered returns false with consumed 0.
        if (source.Length < total)
            return false;

        frame = new(
            AvocentProtocolFamily.Apcp,
            AvocentFrameSignature.Apcp,
            total,
            ApcpHeaderLength,
            BinaryPrimitives.ReadUInt16BigEndian(source[8..]),
            BinaryPrimitives.ReadUInt16BigEndian(source[10..]));
        consumed = total;
        return true;
    }

    private static bool TryReadAvsp(
        ReadOnlySpan<byte> source,
        AvocentFrameSignature signature,
        out AvocentFrame frame,
        out int consumed)
    {
        frame = default;
        consumed = 0;
        if (source.Length < AvspHeaderLength)
            return false;

        var totalLength = BinaryPrimitives.ReadUInt16BigEndian(source[6..]);
        if (totalLength < AvspHeaderLength)
        {
            throw new AvocentProtocolException(
                AvocentProtocolError.InvalidLength,
                $"AVSP frame length {totalLength} is shorter than its {AvspHeaderLength}-byte header");
        }
        // No upper-limit check is needed because a ushort cannot exceed 65535.
        if (source.Length < totalLength)
            return false;

        frame = new(
            AvocentProtocolFamily.Avsp,
            signature,
            totalLength,
            AvspHeaderLength,
            BinaryPrimitives.ReadUInt16BigEndian(source[4..]),
            0);
        consumed = totalLength;
        return true;
    }
}

/// <summary>
/// Deriving from IOException lets existing I/O catch blocks handle protocol errors too.
/// RawLoginStatus stays null unless a caller supplies it.
/// </summary>
internal sealed class AvocentProtocolException(
    AvocentProtocolError error,
    string message,
    Exception? innerException = null,
    byte? rawLoginStatus = null)
    : System.IO.IOException(message, innerException)
{
    internal AvocentProtocolError Error { get; } = error;
    internal byte? RawLoginStatus { get; } = rawLoginStatus;
}
