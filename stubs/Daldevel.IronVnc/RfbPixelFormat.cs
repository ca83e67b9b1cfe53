// Stand-in for Daldevel.IronVnc (not served by NuGet): the RFB PIXEL_FORMAT and its conversion to
// the library's BGRA framebuffer.
namespace Daldevel.IronVnc;

internal sealed class RfbPixelFormat
{
    public int BitsPerPixel;
    public int Depth;
    public bool BigEndian;
    public bool TrueColour;
    public int RedMax;
    public int GreenMax;
    public int BlueMax;
    public int RedShift;
    public int GreenShift;
    public int BlueShift;

    public int BytesPerPixel => BitsPerPixel / 8;

    /// <summary>32-bit little-endian pixels with 8-bit channels at 16/8/0 are already BGRX in memory.</summary>
    public bool IsBgrx => BitsPerPixel == 32 && !BigEndian && TrueColour && RedMax == 255 && GreenMax == 255
        && BlueMax == 255 && RedShift == 16 && GreenShift == 8 && BlueShift == 0;

    /// <summary>ZRLE's CPIXEL drops the unused byte of a 32-bit pixel whose colours fit in three bytes.</summary>
    public int CompressedPixelBytes => TrueColour && BitsPerPixel == 32 && Depth <= 24 && (FitsLow3 || FitsHigh3)
        ? 3
        : BytesPerPixel;

    private uint ColourBits => ((uint)RedMax << RedShift) | ((uint)GreenMax << GreenShift) | ((uint)BlueMax << BlueShift);

    private bool FitsLow3 => ColourBits < 1u << 24;

    private bool FitsHigh3 => (ColourBits & 0xFF) == 0;

    public static RfbPixelFormat Read(ReadOnlySpan<byte> s) => new()
    {
        BitsPerPixel = s[0],
        Depth = s[1],
        BigEndian = s[2] != 0,
        TrueColour = s[3] != 0,
        RedMax = (s[4] << 8) | s[5],
        GreenMax = (s[6] << 8) | s[7],
        BlueMax = (s[8] << 8) | s[9],
        RedShift = s[10],
        GreenShift = s[11],
        BlueShift = s[12],
    };

    public void Write(WriteBuf buf)
    {
        buf.U8(BitsPerPixel);
        buf.U8(Depth);
        buf.U8(BigEndian ? 1 : 0);
        buf.U8(TrueColour ? 1 : 0);
        buf.U16(RedMax);
        buf.U16(GreenMax);
        buf.U16(BlueMax);
        buf.U8(RedShift);
        buf.U8(GreenShift);
        buf.U8(BlueShift);
        buf.Write(stackalloc byte[3]);
    }

    public uint ReadPixel(ReadOnlySpan<byte> s)
    {
        switch (BytesPerPixel)
        {
            case 1:
                return s[0];
            case 2:
                return BigEndian ? (uint)((s[0] << 8) | s[1]) : (uint)((s[1] << 8) | s[0]);
            default:
                return BigEndian
                    ? ((uint)s[0] << 24) | ((uint)s[1] << 16) | ((uint)s[2] << 8) | s[3]
                    : ((uint)s[3] << 24) | ((uint)s[2] << 16) | ((uint)s[1] << 8) | s[0];
        }
    }

    public uint ReadCompressedPixel(ReadOnlySpan<byte> s)
    {
        if (CompressedPixelBytes != 3)
        {
            return ReadPixel(s);
        }

        // The three bytes sent are the pixel's bytes in its own order, less the unused one.
        Span<byte> full = stackalloc byte[4];
        var unusedFirst = BigEndian == FitsLow3;
        s[..3].CopyTo(unusedFirst ? full[1..] : full);
        return ReadPixel(full);
    }

    /// <summary>Writes one pixel value as opaque B, G, R, A bytes.</summary>
    public void ToBgra(uint pixel, Span<byte> target)
    {
        target[0] = Scale((pixel >> BlueShift) & (uint)BlueMax, BlueMax);
        target[1] = Scale((pixel >> GreenShift) & (uint)GreenMax, GreenMax);
        target[2] = Scale((pixel >> RedShift) & (uint)RedMax, RedMax);
        target[3] = 255;
    }

    public uint ToBgraValue(uint pixel)
    {
        Span<byte> bgra = stackalloc byte[4];
        ToBgra(pixel, bgra);
        return BitConverter.ToUInt32(bgra);
    }

    private static byte Scale(uint value, int max) => max == 0 ? (byte)0 : (byte)(value * 255 / (uint)max);
}
