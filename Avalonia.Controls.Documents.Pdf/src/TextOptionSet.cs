using System;
using Avalonia;
using Avalonia.Controls.Documents.Imaging;
using SixLabors.ImageSharp;

/// <summary>
/// Reads the images of a document for PDF output: their size and colour model from the encoded
/// header, and their pixels through the document's image codec.
/// </summary>
internal sealed class TextOptionSet
{
    private readonly IImageCodec _codec;

    public TextOptionSet(IImageCodec codec)
    {
        _codec = codec;
    }

    /// <summary>The pixel size and colour model of encoded image data.</summary>
    public readonly record struct ImageInfo(PixelSize Size, ColorSpace ColorSpace);

    /// <summary>Reads the header of <paramref name="data"/> without decoding it; false when the data is no known image.</summary>
    public bool TryReadHeader(ReadOnlyMemory<byte> data, out ImageInfo info)
    {
        info = default;

        if (data.IsEmpty)
            return false;

        try
        {
            var identified = Image.Identify(data.ToArray());

            if (identified is null)
                return false;

            var pixelType = identified.PixelType;
            var hasAlpha = (pixelType.AlphaRepresentation ?? SixLabors.ImageSharp.PixelFormats.PixelAlphaRepresentation.None)
                != SixLabors.ImageSharp.PixelFormats.PixelAlphaRepresentation.None;
            // One or two bytes a pixel are gray samples; four without alpha are CMYK.
            var colorSpace = pixelType.BitsPerPixel <= 16 ? ColorSpace.Gray
                : pixelType.BitsPerPixel == 32 && !hasAlpha ? ColorSpace.Cmyk
                : ColorSpace.Rgb;
            info = new ImageInfo(new PixelSize(identified.Width, identified.Height), colorSpace);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>Decodes <paramref name="data"/> to pixels; false when it cannot be decoded.</summary>
    public bool TryDecode(ReadOnlyMemory<byte> data, out PixelHolder pixels) => _codec.TryDecode(data, out pixels);
}
