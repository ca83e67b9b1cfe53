/*
 * Validates an AVSP reply that must be exactly 16 bytes long with message type 0x8082, and turns
 * its single mode byte into an AvspMouseAccelerationMode while keeping the raw byte alongside. The
 * frame fields come from AvocentFrameCodec.ReadRequired. The checks run family, then type, then
 * length, and the first one that fails throws an AvocentProtocolException.
 */
using System.Buffers.Binary;

namespace PririLix.Avocent.Protocol.Avsp;

internal readonly record struct AvspMouseAccelerationResponse(
    AvspMouseAccelerationMode Mode,
    byte RawMode);

internal static class AvspMouseAccelerationCodec
{
    internal const ushort ResponseType = 0x8082;
    internal const int ResponseLength = 16;

    internal static AvspMouseAccelerationResponse ParseResponse(
        ReadOnlySpan<byte> source)
    {
        var frame = AvocentFrameCodec.ReadRequired(source);
        if (frame.Family != AvocentProtocolFamily.Avsp)
        {
            throw new AvocentProtocolException(
                AvocentProtocolError.UnexpectedFamily,
                "expected an AVSP mouse acceleration response");
        }

        if (frame.MessageType != ResponseType)
        {
            throw new AvocentProtocolException(
                AvocentProtocolError.UnexpectedType,
                "expected AVSP message 0x" + ResponseType.ToString("X4") + ", received 0x" +
                    frame.MessageType.ToString("X4"));
        }

        if (frame.TotalLength != ResponseLength)
        {
            throw new AvocentProtocolException(
                AvocentProtocolError.InvalidFixedSize,
                "AVSP mouse acceleration response must be exactly " +
                    ResponseLength + " bytes");
        }

        // The mode is the byte at offset 8. Values other than 1 and 2 map to None but stay visible
        // in RawMode, so a byte of 3 yields (None, 3).
        var rawMode = source[8];
        var mode = rawMode switch
        {
            1 => AvspMouseAccelerationMode.Absolute,
            2 => AvspMouseAccelerationMode.Relative,
            _ => AvspMouseAccelerationMode.None,
        };
        return new AvspMouseAccelerationResponse(mode, rawMode);
    }
}
