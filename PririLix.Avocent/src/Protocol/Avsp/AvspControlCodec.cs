/*
 * Encodes the fixed-size AVSP control requests the client sends and decodes the control messages
 * the appliance returns. Each builder allocates a 16-byte frame through BuildFixedRequest, which
 * has AvocentFrameCodec write the AVSP header, and then fills payload fields from offset 8,
 * writing multi-byte values big-endian. Each parser first goes through ValidateAvsp, which reads
 * the frame with AvocentFrameCodec.ReadRequired and rejects non-AVSP families. Fixed messages then
 * pass ValidateFixed, which also requires the expected type and a 16-byte total length. Failures
 * are raised as AvocentProtocolException with an AvocentProtocolError code.
 */
using System.Buffers.Binary;
using PririLix.Avocent.Video;

namespace PririLix.Avocent.Protocol.Avsp;

/// <summary>
/// UserId is null, and TimeoutSeconds zero, when the request arrived as ShareRequestWithoutIdType;
/// Username holds only the bytes before the first NUL.
/// </summary>
internal readonly record struct AvspShareRequest(ushort? UserId, byte TimeoutSeconds, byte[] Username);

internal readonly record struct AvspDisconnectStatus(byte Reason);

internal readonly record struct AvspVideoStoppedStatus(byte Reason, byte AdditionalInformation, ushort Height, ushort Width, byte ColorDepth);

internal static class AvspControlCodec
{
    internal const ushort VideoAcknowledgeType = 0;
    internal const ushort VideoChannelAuthType = 1;
    internal const ushort VideoConnectStatusType = 132;
    internal const ushort VideoStoppedType = 133;
    internal const ushort VideoRefreshType = 769;
    internal const ushort SetScaleOneToOneType = 772;
    internal const ushort VideoEnableType = 782;
    internal const ushort DvcModeRequestType = 1027;
    internal const ushort ShareResponseWithoutIdType = 1040;
    internal const ushort ShareResponseType = 1043;
    internal const ushort DisplayResolutionType = 33281;
    internal const ushort ScalingResponseType = 33283;
    internal const ushort DvcModeResponseType = 33284;
    internal const ushort ResolutionResponseType = 33286;
    internal const ushort ProtocolVersionType = 33538;
    internal const ushort DisconnectPendingType = 33537;
    internal const ushort ShareRequestWithoutIdType = 33792;
    internal const ushort ShareRequestType = 33793;
    /// <summary>
    /// Total length, header included, of every message built here and of every message checked by
    /// ValidateFixed.
    /// </summary>
    internal const int FixedMessageLength = 16;

    internal static byte[] BuildVideoChannelAuth(uint clientRandom, uint applianceRandom)
    {
        var message = BuildFixedRequest(VideoChannelAuthType);
        // The two randoms fill bytes 8–15, which uses the whole fixed frame.
        BinaryPrimitives.WriteUInt32BigEndian(message.AsSpan(8), clientRandom);
        BinaryPrimitives.WriteUInt32BigEndian(message.AsSpan(12), applianceRandom);
        return message;
    }

    internal static byte[] BuildVideoEnable(bool preview)
    {
        var message = BuildFixedRequest(VideoEnableType);
        // Mode must be non-zero or the appliance ignores the request. Offset 8 is a
        // reserved field. The observed command channel enables only "exclusive".
        message[8] = 1;
        message[9] = preview ? (byte)2 : (byte)1;
        return message;
    }

    internal static byte[] BuildSetScaleOneToOne() => BuildFixedRequest(SetScaleOneToOneType);

    internal static byte[] BuildVideoRefresh() => BuildFixedRequest(VideoRefreshType);

    internal static byte[] BuildDvcModeQuery()
    {
        var message = BuildFixedRequest(DvcModeRequestType);
        // Observed command-channel payload. The reserved field is merged with the
        // DVC-mode response; do not send it as an artificial zero.
        message[8] = 1;
        return message;
    }

    internal static byte[] BuildVideoAcknowledge(byte packetCount)
    {
        // A zero count is refused before any bytes are built, so an acknowledge reports at least
        // one packet.
        if (packetCount == 0)
            throw new ArgumentOutOfRangeException(nameof(packetCount));
        var message = BuildFixedRequest(VideoAcknowledgeType);
        message[8] = packetCount;
        return message;
    }

    internal static byte[] BuildShareResponse(AvspShareAction action, ushort? userId)
    {
        // Only values defined in AvspShareAction reach the single action byte.
        if (!Enum.IsDefined(action))
            throw new ArgumentOutOfRangeException(nameof(action));
        // The presence of userId picks the type: null selects ShareResponseWithoutIdType and
        // leaves bytes 10–11 zero, while a value selects ShareResponseType and is written
        // big-endian at offset 10. Byte 9 stays zero in both forms.
        var message = BuildFixedRequest(userId is null ? ShareResponseWithoutIdType : ShareResponseType);
        message[8] = (byte)action;
        if (userId is { } id)
            BinaryPrimitives.WriteUInt16BigEndian(message.AsSpan(10), id);
        return message;
    }

    internal static AvspVideoConnectStatus ParseVideoConnectStatus(ReadOnlySpan<byte> source)
    {
        ValidateFixed(source, VideoConnectStatusType);
        return new AvspVideoConnectStatus(source[8]);
    }

    internal static AvspResolutionResponse ParseResolution(ReadOnlySpan<byte> source)
    {
        ValidateFixed(source, ResolutionResponseType);
        var width = BinaryPrimitives.ReadUInt16BigEndian(source[8..]);
        var height = BinaryPrimitives.ReadUInt16BigEndian(source[10..]);
        // A zero in either dimension is rejected before the platform field at offset 12 is read.
        if (width == 0 || height == 0)
            throw new AvocentProtocolException(AvocentProtocolError.InvalidVideoDimensions, "AVSP resolution must be non-zero");
        var platform = BinaryPrimitives.ReadUInt16BigEndian(source[12..]);
        // Unknown platform values become Unknown instead of failing, so a new platform code still
        // yields a usable resolution.
        var kind = Enum.IsDefined((AvspPlatformType)platform) ? (AvspPlatformType)platform : AvspPlatformType.Unknown;
        return new AvspResolutionResponse(width, height, kind);
    }

    internal static AvspDvcModeResponse ParseDvcMode(ReadOnlySpan<byte> source)
    {
        ValidateFixed(source, DvcModeResponseType);
        // Byte 8 is passed through as the mode value, while bytes 9 and 10 become booleans that
        // are true for any non-zero value.
        return new AvspDvcModeResponse(new AvocentDvcMode(source[8], source[9] != 0), source[10] != 0);
    }

    internal static AvspShareRequest ParseShareRequest(ReadOnlySpan<byte> source)
    {
        var frame = ValidateAvsp(source);
        if (frame.MessageType is not (ShareRequestType or ShareRequestWithoutIdType))
            throw UnexpectedType(frame.MessageType, ShareRequestType);
        var offset = frame.HeaderLength;
        ushort? userId = null;
        byte timeout = 0;
        if (frame.MessageType == ShareRequestType)
        {
            // The ID form needs three payload bytes: a big-endian user ID followed by a one-byte
            // timeout.
            if (frame.PayloadLength < 3)
                throw InvalidSize("AVSP share request payload is truncated");
            userId = BinaryPrimitives.ReadUInt16BigEndian(source[offset..]);
            offset += 2;
            timeout = source[offset++];
        }
        // The frame's final byte is treated as a terminator and left out of the username. With an
        // 8-byte header, for example, a 20-byte ShareRequestType frame leaves offset at 11 after
        // the ID and timeout, so remaining is 20 - 11 - 1 = 8 username bytes. A payload of exactly
        // three bytes gives -1 and is rejected here.
        var remaining = frame.TotalLength - offset - 1;
        if (remaining < 0)
            throw InvalidSize("AVSP share request terminator is missing");
        var username = source.Slice(offset, remaining);
        // With no NUL present, all remaining bytes are kept.
        var nul = username.IndexOf((byte)0);
        if (nul >= 0)
            username = username[..nul];
        return new AvspShareRequest(userId, timeout, username.ToArray());
    }

    internal static AvspDisconnectStatus ParseDisconnectStatus(ReadOnlySpan<byte> source)
    {
        ValidateFixed(source, DisconnectPendingType);
        return new AvspDisconnectStatus(source[8]);
    }

    internal static AvspVideoStoppedStatus ParseVideoStopped(ReadOnlySpan<byte> source)
    {
        var frame = ValidateAvsp(source);
        if (frame.MessageType != VideoStoppedType)
            throw UnexpectedType(frame.MessageType, VideoStoppedType);
        // This status is the one control message here that is not 16 bytes long; only bytes 8–14
        // of its 20 are read.
        if (frame.TotalLength != 20)
            throw InvalidSize("AVSP video-stopped status must be exactly 20 bytes");
        // Height is read from offset 10 before width at offset 12, the reverse of the order in
        // ParseResolution.
        return new AvspVideoStoppedStatus(
            source[8],
            source[9],
            BinaryPrimitives.ReadUInt16BigEndian(source[10..]),
            BinaryPrimitives.ReadUInt16BigEndian(source[12..]),
            source[14]);
    }

    private static byte[] BuildFixedRequest(ushort messageType)
    {
        var bytes = new byte[FixedMessageLength];
        AvocentFrameCodec.WriteAvspHeader(bytes, bytes.Length, messageType);
        return bytes;
    }

    private static void ValidateFixed(ReadOnlySpan<byte> source, ushort messageType)
    {
        var frame = ValidateAvsp(source);
        if (frame.MessageType != messageType)
            throw UnexpectedType(frame.MessageType, messageType);
        // The type is checked before the length, so a frame that has both the wrong type and the
        // wrong size reports UnexpectedType.
        if (frame.TotalLength != FixedMessageLength)
            throw InvalidSize($"AVSP message 0x{messageType:X4} must be exactly {FixedMessageLength} bytes");
    }

    private static AvocentFrame ValidateAvsp(ReadOnlySpan<byte> source)
    {
        var frame = AvocentFrameCodec.ReadRequired(source);
        if (frame.Family != AvocentProtocolFamily.Avsp)
            throw new AvocentProtocolException(AvocentProtocolError.UnexpectedFamily, "expected an AVSP control message");
        return frame;
    }

    private static AvocentProtocolException UnexpectedType(ushort actual, ushort expected) =>
        new(AvocentProtocolError.UnexpectedType, $"expected AVSP message 0x{expected:X4}, received 0x{actual:X4}");

    private static AvocentProtocolException InvalidSize(string message) =>
        new(AvocentProtocolError.InvalidFixedSize, message);
}
