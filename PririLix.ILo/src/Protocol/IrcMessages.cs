using System.Buffers.Binary;

namespace PririLix.ILo.Protocol;

/// <summary>
/// Builds the IRC messages the client sends: a 12-byte header (command and payload size as
/// little-endian 32-bit values, two reserved bytes, 16-bit flags) and the payload. Messages from
/// the server have the same shape.
/// </summary>
public static class IrcMessages
{
    public const int HeaderLength = 12;

    /// <summary>Commands the client sends.</summary>
    public enum Commands : uint
    {
        /// <summary>Console login; the payload is the wire generation and the login flags.</summary>
        Login = 0x0000_0101,

        /// <summary>An 8-byte HID keyboard report.</summary>
        KeyEvents = 0x0000_0102,

        /// <summary>A 6-byte absolute HID pointer report.</summary>
        MouseEvents = 0x0000_0103,

        /// <summary>A host power action as a 16-bit value.</summary>
        PowerCommand = 0x0000_0104,

        /// <summary>Asks the server to resend the video mode and a full frame.</summary>
        UnsyncVideo = 0x0000_0105,
    }

    public static byte[] Build(Commands command, ReadOnlySpan<byte> payload = default)
    {
        var message = new byte[HeaderLength + payload.Length];
        BinaryPrimitives.WriteUInt32LittleEndian(message, (uint)command);
        BinaryPrimitives.WriteUInt32LittleEndian(message.AsSpan(4), (uint)payload.Length);
        payload.CopyTo(message.AsSpan(HeaderLength));
        return message;
    }
}
