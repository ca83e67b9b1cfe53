/*
 * Builds the fixed 16-byte AVSP mouse event and maps session button indexes to the button bits
 * that event carries.
 */
using System.Buffers.Binary;

namespace PririLix.Avocent.Protocol.Avsp;

internal static class AvspMouseCodec
{
    internal const ushort RequestType = 0x0201;
    internal const int MessageLength = 16;

    internal const byte LeftButtonBit = 0x01;
    internal const byte RightButtonBit = 0x02;
    internal const byte MiddleButtonBit = 0x04;

    internal static byte[] BuildRequest(
        byte buttonMask,
        ushort x,
        ushort y,
        short wheel)
    {
        var request = new byte[MessageLength];
        AvocentFrameCodec.WriteAvspHeader(
            request,
            request.Length,
            RequestType);
        // After the header, byte 8 is zero and byte 9 holds the button mask. Then x, y and the
        // signed wheel delta follow as big-endian 16-bit values.
        request[8] = 0x00;
        request[9] = buttonMask;
        BinaryPrimitives.WriteUInt16BigEndian(request.AsSpan(10), x);
        BinaryPrimitives.WriteUInt16BigEndian(request.AsSpan(12), y);
        BinaryPrimitives.WriteInt16BigEndian(request.AsSpan(14), wheel);
        return request;
    }

    /// <summary>
    /// Index 1 maps to middle and index 2 to right. Any other index yields 0, which leaves a mask
    /// unchanged when OR'ed in; left plus right gives 0x03.
    /// </summary>
    internal static byte ButtonBit(int sessionButton) => sessionButton switch
    {
        0 => LeftButtonBit,
        1 => MiddleButtonBit,
        2 => RightButtonBit,
        _ => 0,
    };
}
