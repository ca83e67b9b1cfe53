/*
 * Implements IImageCodec on top of ImageSharp. TryIdentify reads only image metadata, TryDecode
 * always yields straight-alpha Bgra8888 at 96 DPI, and Encode converts a holder to straight alpha
 * before passing it to the encoder chosen for the mode. MapSource and CreateEncoder are inverse
 * tables, so the mode reported for a source image re-encodes into the same container format. Both
 * try methods turn any exception into false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Avalonia;
using Avalonia.Controls.Documents.Imaging;
using Avalonia.Platform;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats;
using SixLabors.ImageSharp.Formats.Bmp;
using SixLabors.ImageSharp.Formats.Gif;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.Formats.Tiff;
using SixLabors.ImageSharp.Formats.Webp;
using SixLabors.ImageSharp.PixelFormats;

internal sealed class ImageSharpCodec : IImageCodec
{
    /// <summary>
    /// Lists exactly the modes that CreateEncoder handles.
    /// </summary>
    private static readonly ImageEncodeMode[] s_supportedFormats = new[]
    {
        ImageEncodeMode.Default,
        ImageEncodeMode.Lossless,
        ImageEncodeMode.Lossy,
        ImageEncodeMode.Fast,
        ImageEncodeMode.Maximum,
        ImageEncodeMode.Custom
    };

    /// <summary>
    /// The setting lives on the process-wide default configuration, so it also applies to any other
    /// ImageSharp use that relies on Configuration.Default.
    /// </summary>
    static ImageSharpCodec()
    {
        // Keep decoded data in a single contiguous buffer so it can be copied to a framebuffer fast.
        Configuration.Default.PreferContiguousImageBuffers = true;
    }

    public IReadOnlyCollection<ImageEncodeMode> SupportedFormats => s_supportedFormats;

    public bool TryIdentify(ReadOnlyMemory<byte> imageData, out ImageHeader identifiedImage)
    {
        identifiedImage = default;

        if (imageData.IsEmpty)
        {
            return false;
        }

        try
        {
            // ToArray copies the bytes into a new array for Identify, and decodedFormat is what
            // MapSource translates.
            var info = Image.Identify(imageData.ToArray(), out var decodedFormat);
            var format = MapSource(decodedFormat);
            PixelAlphaRepresentation? alphaRepresentation = info.PixelType.AlphaRepresentation;
            // Any alpha representation other than None counts as having alpha.
            var hasAlpha = alphaRepresentation.GetValueOrDefault() != PixelAlphaRepresentation.None;

            identifiedImage = new ImageHeader(new PixelSize(info.Width, info.Height), format, hasAlpha);
            return true;
        }
        catch
        {
            // Any failure, including unrecognised or corrupt data, is reported as false.
            return false;
        }
    }

    public bool TryDecode(ReadOnlyMemory<byte> imageData, out PixelHolder pixels)
    {
        pixels = default;

        if (imageData.IsEmpty)
        {
            return false;
        }

        try
        {
            // Whatever the source pixel type, loading as Bgra32 converts it to four bytes per
            // pixel in B, G, R, A order. A 10x5 image therefore gives stride 40 and a 200-byte
            // array.
            using var image = Image.Load<Bgra32>(imageData.Span);
            var width = image.Width;
            var height = image.Height;
            var stride = width * 4;
            var data = new byte[stride * height];

            // Rows are copied back to back with no padding, matching the stride computed above.
            image.CopyPixelDataTo(data);

            // ImageSharp's Bgra32 data is straight alpha, hence Unpremul. The DPI is fixed because
            // no resolution is read from the file.
            pixels = new PixelHolder(data, new PixelSize(width, height), stride,
                PixelFormat.Bgra8888, AlphaFormat.Unpremul, new Vector(96, 96));
            return true;
        }
        catch
        {
            return false;
        }
    }

    public ReadOnlyMemory<byte> Encode(PixelHolder pixels, ImageEncodeMode format, EncodeOptions? options = null)
    {
        if (pixels.IsEmpty)
        {
            throw new ArgumentException("The pixel holder is empty.", nameof(pixels));
        }

        // The holder must hold four bytes per pixel in B, G, R, A order, because that is how
        // GetNonPremultipliedData reads it. Its packed copy matches what LoadPixelData expects for
        // the given width and height.
        using var image = Image.LoadPixelData<Bgra32>(GetNonPremultipliedData(pixels), pixels.Size.Width, pixels.Size.Height);
        var encoder = CreateEncoder(format, options);

        using var stream = new MemoryStream();
        image.Save(stream, encoder);

        // ToArray copies the encoded bytes out before the stream is disposed.
        return stream.ToArray();
    }

    private static ImageEncodeMode? MapSource(IImageFormat? format)
    {
        // Keyed by ImageSharp's format name; any other name, or no format, gives null.
        return format?.Name switch
        {
            "PNG" => ImageEncodeMode.Default,
            "JPEG" => ImageEncodeMode.Lossless,
            "GIF" => ImageEncodeMode.Lossy,
            "BMP" => ImageEncodeMode.Fast,
            "TIFF" => ImageEncodeMode.Maximum,
            "WEBP" => ImageEncodeMode.Custom,
            _ => null
        };
    }

    private static IImageEncoder CreateEncoder(ImageEncodeMode format, EncodeOptions? options)
    {
        // Each mode picks the encoder that MapSource maps back to it. Quality defaults to 75 when
        // there are no options or no quality.
        return format switch
        {
            ImageEncodeMode.Default => new PngEncoder(),
            ImageEncodeMode.Lossless => new JpegEncoder { Quality = options?.Quality ?? 75 },
            ImageEncodeMode.Lossy => new GifEncoder(),
            ImageEncodeMode.Fast => new BmpEncoder(),
            ImageEncodeMode.Maximum => new TiffEncoder(),
            ImageEncodeMode.Custom => new WebpEncoder { Quality = options?.Quality ?? 75 },
            _ => throw new NotSupportedException($"Encode format {format} is not supported.")
        };
    }

    /// <summary>
    /// Returns a copy of the pixels with premultiplied alpha converted to straight alpha.
    /// </summary>
    private static byte[] GetNonPremultipliedData(PixelHolder pixels)
    {
        var width = pixels.Size.Width;
        var height = pixels.Size.Height;
        // The output is packed, so its stride is width*4 even when the source rows carry padding.
        var stride = width * 4;
        var data = new byte[stride * height];

        var source = pixels.Pixels.Span;
        var premultiplied = pixels.AlphaFormat == AlphaFormat.Premul;

        for (var row = 0; row < height; row++)
        {
            // Source rows are located by the holder's own stride, which may exceed width*4.
            var sourceIndex = row * pixels.Stride;
            var targetIndex = row * stride;

            for (var column = 0; column < width; column++)
            {
                var source4 = sourceIndex + column * 4;
                var target4 = targetIndex + column * 4;

                var b = source[source4];
                var g = source[source4 + 1];
                var r = source[source4 + 2];
                var a = source[source4 + 3];

                // Alpha 0 is left alone to avoid dividing by zero, and alpha 255 because dividing
                // by it changes nothing. Example: premultiplied blue 64 at alpha 128 becomes
                // 64*255/128 = 127.
                if (premultiplied && a > 0 && a < 0xff)
                {
                    b = (byte)(b * 0xff / a);
                    g = (byte)(g * 0xff / a);
                    r = (byte)(r * 0xff / a);
                }

                data[target4] = b;
                data[target4 + 1] = g;
                data[target4 + 2] = r;
                data[target4 + 3] = a;
            }
        }

        return data;
    }
}
