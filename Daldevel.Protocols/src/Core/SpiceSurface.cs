/*
 * Holds the pixel target for one SPICE surface: a SkiaSharp bitmap sized to the surface and typed
 * from its SPICE format, released by Dispose.
 */
using System.Buffers.Binary;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using Daldevel.Protocols.Spice.Structs;

using SkiaSharp;

namespace Daldevel.Protocols.Core;

/// <summary>
/// Represents a SPICE surface (primary or secondary).
/// </summary>
internal class SpiceSurface : IDisposable
{
    public uint Id{ get; }
    public int Width{ get; }
    public int Height{ get; }
    public uint Format{ get; }
    public SKBitmap Bitmap{ get; }

    public SpiceSurface( uint id, int width, int height, uint format )
    {
        Id = id;
        Width = width;
        Height = height;
        Format = format;

        // Create a SkiaSharp bitmap matching the surface format
        SKColorType colorType = format switch
        {
            SPICE_SURFACE_FMT_32_xRGB or SPICE_SURFACE_FMT_32_ARGB => SKColorType.Bgra8888,
            SPICE_SURFACE_FMT_16_555 => SKColorType.Rgb565,
            SPICE_SURFACE_FMT_16_565 => SKColorType.Rgb565,
            _ => SKColorType.Bgra8888
        };

        // Only the 32-bit ARGB format keeps alpha, as premultiplied; every other format, including
        // xRGB, is treated as opaque.
        SKAlphaType alphaType = format == SPICE_SURFACE_FMT_32_ARGB
            ? SKAlphaType.Premul
            : SKAlphaType.Opaque;

        // Unknown formats fall back to Bgra8888, and both 16-bit formats, 555 included, map to
        // Rgb565.
        Bitmap = new SKBitmap( width, height, colorType, alphaType );
        // Clearing gives a new surface defined pixels: transparent when alpha is kept, black
        // otherwise.
        Bitmap.Erase( alphaType == SKAlphaType.Premul ? SKColors.Transparent : SKColors.Black );
    }

    public void Dispose()
    {
        Bitmap.Dispose();
    }
}
