/*
 * Builds the fixed 217-byte AVSP login request and parses the fixed 115-byte login response.
 * BuildRequest checks both credentials and the sharing mode before writing anything. It then
 * places length-prefixed username and password slots, the client random and the sharing mode after
 * the header. ParseResponse checks family, type and exact length before reading status, sharing
 * availability, appliance random, video flags and a length-prefixed username.
 */
using System.Buffers.Binary;

namespace PririLix.Avocent.Protocol.Avsp;

/// <summary>
/// Status and SharingAvailability are cast straight from response bytes, so values outside the
/// enums are kept as received.
/// </summary>
internal readonly record struct AvspLoginResponse(
    AvspLoginStatus Status,
    AvspSharingAvailability SharingAvailability,
    uint ApplianceRandom,
    AvspLoginVideoFlags VideoFlags,
    byte[] Username)
{
    internal byte RawStatus => (byte)Status;
    internal bool IsSuccess => Status == AvspLoginStatus.Success;
    /// <summary>
    /// A shared retry is offered only when the login failed as InUse and the appliance advertised
    /// the Shared flag.
    /// </summary>
    internal bool CanRetryShared => Status == AvspLoginStatus.InUse &&
                                     SharingAvailability.HasFlag(AvspSharingAvailability.Shared);
}

internal static class AvspLoginCodec
{
    internal const ushort RequestType = 258;
    internal const ushort ResponseType = 33541;
    internal const int RequestLength = 217;
    internal const int ResponseLength = 115;
    internal const int CredentialCapacity = 96;

    internal static byte[] BuildRequest(
        ReadOnlySpan<byte> username,
        ReadOnlySpan<byte> password,
        uint clientRandom,
        AvspSharingMode sharingMode)
    {
        ValidateCredential(username, nameof(username));
        ValidateCredential(password, nameof(password));
        if (!Enum.IsDefined(sharingMode))
            throw new ArgumentOutOfRangeException(nameof(sharingMode));
        var bytes = new byte[RequestLength];
        AvocentFrameCodec.WriteAvspHeader(bytes, bytes.Length, RequestType);
        var payload = bytes.AsSpan(8);
        // Lengths are capped at 96, so each fits its prefix byte. The username's length sits at
        // payload byte 0 with its bytes at 1–96. The password's length is at 97 with its bytes at
        // 98–193, and payload bytes 194–203 stay zero.
        payload[0] = (byte)username.Length;
        username.CopyTo(payload[1..]);
        payload[97] = (byte)password.Length;
        password.CopyTo(payload[98..]);
        BinaryPrimitives.WriteUInt32BigEndian(payload[204..], clientRandom);
        // 108 + 96 + 4 is 208, the byte after the four-byte random at 204; at frame offset 216 it
        // is the last byte of the request.
        payload[108 + 96 + 4] = (byte)sharingMode;
        return bytes;
    }

    internal static AvspLoginResponse ParseResponse(ReadOnlySpan<byte> source)
    {
        var frame = AvocentFrameCodec.ReadRequired(source);
        if (frame.Family != AvocentProtocolFamily.Avsp)
            throw new AvocentProtocolException(AvocentProtocolError.UnexpectedFamily, "expected an AVSP login response");
        if (frame.MessageType != ResponseType)
            throw new AvocentProtocolException(AvocentProtocolError.UnexpectedType, $"expected AVSP message 0x{ResponseType:X4}, received 0x{frame.MessageType:X4}");
        if (frame.TotalLength != ResponseLength)
            throw new AvocentProtocolException(AvocentProtocolError.InvalidFixedSize, $"AVSP login response must be exactly {ResponseLength} bytes");
        // Clamping to 96 keeps the slice from offset 19 ending at 19 + 96 = 115, the fixed
        // response length.
        var usernameLength = Math.Min((int)source[18], CredentialCapacity);
        var username = source.Slice(19, usernameLength).ToArray();
        return new AvspLoginResponse(
            (AvspLoginStatus)source[8],
            (AvspSharingAvailability)source[9],
            BinaryPrimitives.ReadUInt32BigEndian(source[12..]),
            (AvspLoginVideoFlags)BinaryPrimitives.ReadUInt16BigEndian(source[16..]),
            username);
    }

    private static void ValidateCredential(ReadOnlySpan<byte> credential, string parameterName)
    {
        if (credential.Length > CredentialCapacity)
            throw new ArgumentException($"credential exceeds the {CredentialCapacity}-byte AVSP field", parameterName);
        if (credential.Contains((byte)0))
            throw new ArgumentException("credential cannot contain a NUL byte", parameterName);
    }
}
