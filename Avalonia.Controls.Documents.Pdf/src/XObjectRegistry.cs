/*
 * Gives each distinct image snapshot node one PDF image resource, or a remembered refusal.
 * GetOrAddImage consults a per-node cache; otherwise Create either passes an RGB three-component
 * JPEG through unchanged or turns pixels into RGB bytes plus an optional alpha plane through
 * PixelsToImage. Names run Im1, Im2 and on from the count of accepted images, so refused images
 * use up no name and Images lists resources in name order. The size limit and the encoding policy
 * come from the options given at construction.
 */
using System;
using System.Collections.Generic;
using Avalonia.Controls.Documents.Imaging;
using Avalonia.Controls.Documents.Serialization;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Platform;

/// <summary>
/// Deduplicates PDF image XObject resources: each distinct <see cref="ImageSnapshotNode"/> is embedded once.
/// </summary>
internal sealed class XObjectRegistry
{
    private readonly DocumentSerializerOptions _options;
    private readonly TextOptionSet _imageCodec = TextOptionDefaults.Default;
    /// <summary>
    /// Null values record refusals so a declined image is not examined again when it is drawn once
    /// more.
    /// </summary>
    private readonly Dictionary<ImageSnapshotNode, ImageResource?> _cache = new();
    private readonly List<ImageResource> _images = new();

    /// <summary>Initializes a <see cref="XObjectRegistry"/>.</summary>
    public XObjectRegistry(DocumentSerializerOptions options)
    {
        _options = options;
    }

    /// <summary>All embedded images in resource-name order.</summary>
    public IReadOnlyList<ImageResource> Images => _images;

    /// <summary>Returns the embedded XObject for an image node, or null when the image cannot be embedded (suppressed by the
    /// options, not decodable, or an unsupported format).</summary>
    public ImageResource? GetOrAddImage(ImageSnapshotNode image)
    {
        if (_cache.TryGetValue(image, out var existing))
            return existing;

        // The name is taken before Create runs; when Create refuses, _images does not grow and the
        // next image gets the same number.
        var embedded = Create(image, $"Im{_images.Count + 1}");
        _cache.Add(image, embedded);

        if (embedded is not null)
            _images.Add(embedded);

        return embedded;
    }

    private ImageResource? Create(ImageSnapshotNode image, string name)
    {
        var encoded = image.ImageData;
        // The size limit is checked against the encoded bytes when present, otherwise against the
        // raw pixel buffer length.
        long encodedLength = !encoded.IsEmpty ? encoded.Length : image.Pixels.Pixels.Length;

        if (_options.MaxImageBytes is { } maximumBytes && encodedLength > maximumBytes)
            return null;

        if (!encoded.IsEmpty)
        {
            // An RGB JPEG can embed directly (DCTDecode): readers do the decoding, nothing re-encodes.
            if (_imageCodec.TryReadHeader(encoded, out var parsed))
            {
                // Pass-through needs both an RGB colour space from the header and three components
                // in the frame header.
                if (parsed.ColorSpace == ColorSpace.Rgb
                    && DetectComponentCount(encoded.Span) == 3)
                {
                    return new ImageResource(name, parsed.Size.Width, parsed.Size.Height, encoded.ToArray(), passThrough: true, softMask: null);
                }
            }

            // Anything else is decoded and embedded as raw pixels, when the options allow it.
            if (_options.ImageEncodingPolicy != default)
                return null;

            // Only reached under the default policy; a failed decode or an empty result is a
            // refusal.
            return _imageCodec.TryDecode(encoded, out var decoded) && !decoded.IsEmpty
                ? PixelsToImage(name, decoded)
                : null;
        }

        var pixels = image.Pixels;
        // Raw pixels are embedded only under the default encoding policy.
        return !pixels.IsEmpty && _options.ImageEncodingPolicy == default
            ? PixelsToImage(name, image.Pixels)
            : null;
    }

    /// <summary>
    /// Converts 32-bit BGRA or RGBA pixels into packed RGB bytes, honouring the source stride, and
    /// gathers alpha into a separate plane; other formats and empty sizes are refused.
    /// </summary>
    private static ImageResource? PixelsToImage(string name, PixelHolder pixels)
    {
        var width = pixels.Size.Width;
        var height = pixels.Size.Height;

        if (width <= 0 || height <= 0)
            return null;

        var format = pixels.Format;
        var isBgra = format == PixelFormats.Bgra8888;
        var isRgba = format == PixelFormats.Rgba8888;

        if (!isBgra && !isRgba)
            return null;

        var isPremultiplied = pixels.AlphaFormat == AlphaFormat.Premul;
        var sourcePixels = pixels.Pixels.Span;
        var rgb = new byte[width * height * 3];
        byte[]? alpha = null;

        for (var rowIndex = 0; rowIndex < height; rowIndex++)
        {
            var rowOffset = rowIndex * pixels.Stride;

            for (var columnIndex = 0; columnIndex < width; columnIndex++)
            {
                var offset = rowOffset + columnIndex * 4;
                var first = sourcePixels[offset];
                var second = sourcePixels[offset + 1];
                var third = sourcePixels[offset + 2];
                var opacity = sourcePixels[offset + 3];
                var red = isBgra ? third : first;
                var green = second;
                var blue = isBgra ? first : third;

                // Premultiplied channels are divided back by opacity: a red of 64 at opacity 128
                // becomes 64 × 255 / 128 = 127. Fully transparent and fully opaque pixels keep
                // their bytes.
                if (isPremultiplied && opacity != 0 && opacity != 255)
                {
                    red = (byte)Math.Min(255, red * 255 / opacity);
                    green = (byte)Math.Min(255, green * 255 / opacity);
                    blue = (byte)Math.Min(255, blue * 255 / opacity);
                }

                var target = (rowIndex * width + columnIndex) * 3;
                rgb[target] = red;
                rgb[target + 1] = green;
                rgb[target + 2] = blue;

                if (opacity != 255)
                {
                    // The alpha plane is created at the first pixel that is not fully opaque,
                    // pre-filled with 255 so earlier opaque pixels stay correct; a fully opaque
                    // image gets no soft mask.
                    alpha ??= OpaqueAlphaBytes(width * height);
                    alpha[rowIndex * width + columnIndex] = opacity;
                }
            }
        }

        return new ImageResource(name, width, height, rgb, passThrough: false, softMask: alpha);
    }

    private static byte[] OpaqueAlphaBytes(int count)
    {
        var result = new byte[count];
        result.AsSpan().Fill(255);
        return result;
    }

    /// <summary>Reads the component count from a JPEG's start-of-frame segment; 0 when none is found before the scan data.</summary>
    private static int DetectComponentCount(ReadOnlySpan<byte> data)
    {
        // Requires the SOI marker FF D8 first, then walks segments: FF fill bytes are skipped,
        // TEM, RST0–RST7 and SOI carry no length, and EOI or SOS end the search with 0.
        if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8)
            return 0;

        var offset = 2;

        while (offset + 3 < data.Length)
        {
            if (data[offset] != 0xFF)
                return 0;

            var marker = data[offset + 1];

            if (marker == 0xFF)
            {
                // Fill byte.
                offset++;
                continue;
            }

            if (marker == 0x01 || marker >= 0xD0 && marker <= 0xD8)
            {
                // Markers without a length field.
                offset += 2;
                continue;
            }

            if (marker == 0xD9 || marker == 0xDA)
                return 0;

            // The big-endian length counts its own two bytes but not the marker, so the next
            // segment starts at offset + 2 + length.
            var length = (data[offset + 2] << 8) | data[offset + 3];

            if (length < 2 || offset + 2 + length > data.Length)
                return 0;

            // SOF0–SOF15 except C4 (DHT), C8 (JPG) and CC (DAC). The component count sits 9 bytes
            // past the marker start: 2 marker, 2 length, 1 precision, 2 height and 2 width bytes.
            var isStartOfFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;

            if (isStartOfFrame)
                return length < 8 ? 0 : data[offset + 9];

            offset += 2 + length;
        }

        return 0;
    }
}
