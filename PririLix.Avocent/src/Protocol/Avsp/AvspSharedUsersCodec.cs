/*
 * Decodes an AVSP 0x8410 reply that lists the users sharing a session. The payload after the
 * header is a run of records, each a one-byte field id, a one-byte length and that many value
 * bytes. A SharedUserBuilder collects fields until a zero-length separator record or the end of
 * the payload closes the current user. Users with no fields are dropped, so consecutive separators
 * add nothing. A malformed record throws an AvocentProtocolException with InvalidField.
 */
using System.Buffers.Binary;

namespace PririLix.Avocent.Protocol.Avsp;

/// <summary>
/// Holds a record whose id the parser does not recognise, with its value bytes copied out of the
/// source.
/// </summary>
internal readonly record struct AvspSharedUserUnknownField(
    byte Id,
    byte[] Value);

/// <summary>
/// Fields missing from the reply stay at 0 or an empty array.
/// </summary>
internal readonly record struct AvspSharedUser(
    uint ClientId,
    uint SessionId,
    byte[] Username,
    byte[] IpAddress,
    byte[] CurrentUser,
    uint SharingOrder,
    AvspSharedUserUnknownField[] UnknownFields);

internal readonly record struct AvspSharedUsersResponse(AvspSharedUser[] Users);

internal static class AvspSharedUsersCodec
{
    internal const ushort ResponseType = 0x8410;

    private const byte SeparatorFieldId = 0x00;
    private const byte ClientIdFieldId = 0x01;
    private const byte SessionIdFieldId = 0x02;
    private const byte UsernameFieldId = 0x03;
    private const byte IpAddressFieldId = 0x04;
    private const byte CurrentUserFieldId = 0x05;
    private const byte SharingOrderFieldId = 0x06;
    private const int NumericFieldLength = 4;

    internal static AvspSharedUsersResponse ParseResponse(
        ReadOnlySpan<byte> source)
    {
        var frame = AvocentFrameCodec.ReadRequired(source);
        if (frame.Family != AvocentProtocolFamily.Avsp)
        {
            throw new AvocentProtocolException(
                AvocentProtocolError.UnexpectedFamily,
                "expected an AVSP shared users response");
        }

        if (frame.MessageType != ResponseType)
        {
            throw new AvocentProtocolException(
                AvocentProtocolError.UnexpectedType,
                "expected AVSP message 0x" + ResponseType.ToString("X4") + ", received 0x" +
                    frame.MessageType.ToString("X4"));
        }

        // No total-length check is made here. The payload span is taken from the frame's header
        // and payload lengths.
        var payload = source.Slice(
            frame.HeaderLength,
            frame.PayloadLength);
        var users = new List<AvspSharedUser>();
        var current = new SharedUserBuilder();

        var offset = 0;
        while (offset < payload.Length)
        {
            // At least two bytes are needed for the id and the length, so a single trailing byte
            // throws.
            if (payload.Length - offset < 2)
            {
                throw InvalidField("AVSP shared users TLV header is truncated");
            }

            var fieldId = payload[offset++];
            var length = payload[offset++];
            // The length is a single byte, so one value holds at most 255 bytes, and it must fit
            // in what remains. For example, a length of 6 with 4 bytes left throws.
            if (length > payload.Length - offset)
            {
                throw InvalidField(
                    "AVSP shared users field " + fieldId + " length " +
                        length + " exceeds the " + (payload.Length - offset) +
                        " remaining bytes");
            }

            var value = payload.Slice(offset, length);
            offset += length;

            if (fieldId == SeparatorFieldId)
            {
                if (length != 0)
                {
                    throw InvalidField(
                        "AVSP shared users separator must have a zero-byte value");
                }

                AddUserIfPresent(users, ref current);
                continue;
            }

            // A known field seen twice overwrites the earlier value for this user, while unknown
            // fields are appended in arrival order.
            current.HasFields = true;
            switch (fieldId)
            {
                case ClientIdFieldId:
                    current.ClientId = ReadUInt32(value, fieldId);
                    break;
                case SessionIdFieldId:
                    current.SessionId = ReadUInt32(value, fieldId);
                    break;
                case UsernameFieldId:
                    current.Username = value.ToArray();
                    break;
                case IpAddressFieldId:
                    current.IpAddress = value.ToArray();
                    break;
                case CurrentUserFieldId:
                    current.CurrentUser = value.ToArray();
                    break;
                case SharingOrderFieldId:
                    current.SharingOrder = ReadUInt32(value, fieldId);
                    break;
                default:
                    current.UnknownFields.Add(new AvspSharedUserUnknownField(
                        fieldId,
                        value.ToArray()));
                    break;
            }
        }

        // Closes the last user when the payload ends without a trailing separator.
        AddUserIfPresent(users, ref current);
        return new AvspSharedUsersResponse(users.ToArray());
    }

    /// <summary>
    /// Numeric fields must be exactly four bytes, read big-endian, so 00 00 00 07 gives 7.
    /// </summary>
    private static uint ReadUInt32(ReadOnlySpan<byte> value, byte fieldId)
    {
        if (value.Length != NumericFieldLength)
        {
            throw InvalidField(
                "AVSP shared users numeric field " + fieldId + " must be exactly " +
                    NumericFieldLength + " bytes");
        }

        return BinaryPrimitives.ReadUInt32BigEndian(value);
    }

    /// <summary>
    /// Swaps in a fresh builder through the ref parameter after building. This makes the next user
    /// start from defaults instead of inheriting the previous user's values and HasFields flag.
    /// </summary>
    private static void AddUserIfPresent(
        List<AvspSharedUser> users,
        ref SharedUserBuilder user)
    {
        if (!user.HasFields)
        {
            return;
        }

        users.Add(user.Build());
        user = new SharedUserBuilder();
    }

    private static AvocentProtocolException InvalidField(string message) =>
        new(AvocentProtocolError.InvalidField, message);

    /// <summary>
    /// HasFields is set by any non-separator record, even an unknown one, so a user made only of
    /// unknown fields is still kept.
    /// </summary>
    private sealed class SharedUserBuilder
    {
        internal uint ClientId { get; set; }
        internal uint SessionId { get; set; }
        internal byte[] Username { get; set; } = Array.Empty<byte>();
        internal byte[] IpAddress { get; set; } = Array.Empty<byte>();
        internal byte[] CurrentUser { get; set; } = Array.Empty<byte>();
        internal uint SharingOrder { get; set; }
        internal List<AvspSharedUserUnknownField> UnknownFields { get; } = new();
        internal bool HasFields { get; set; }

        /// <summary>
        /// UnknownFields is copied into a new array, while the byte arrays are handed over as they
        /// are.
        /// </summary>
        internal AvspSharedUser Build() => new(
            ClientId,
            SessionId,
            Username,
            IpAddress,
            CurrentUser,
            SharingOrder,
            UnknownFields.ToArray());
    }
}
