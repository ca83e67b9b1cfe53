using System.Buffers.Binary;

namespace PririLix.ILo.Input;

/// <summary>
/// The absolute pointer report: button bits, X and Y scaled from server pixels to 0..32767 as
/// little-endian 16-bit values, and a signed wheel byte.
/// </summary>
internal static class ILoMouseReport
{
    private const int LogicalMax = 0x7FFF;

    public static byte[] Build(int x, int y, int wheel, byte buttons, int width, int height)
    {
        var report = new byte[6];
        report[0] = buttons;
        BinaryPrimitives.WriteUInt16LittleEndian(report.AsSpan(1), Scale(x, width));
        BinaryPrimitives.WriteUInt16LittleEndian(report.AsSpan(3), Scale(y, height));
        report[5] = (byte)(sbyte)Math.Clamp(wheel, sbyte.MinValue, sbyte.MaxValue);
        return report;
    }

    /// <summary>A position clamped to the display, then scaled; 0 while the size is unknown.</summary>
    private static ushort Scale(int position, int size)
        => size <= 1 ? (ushort)0 : (ushort)(Math.Clamp(position, 0, size - 1) * LogicalMax / (size - 1));
}
