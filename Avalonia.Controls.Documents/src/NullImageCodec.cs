/*
 * Implements IImageCodec with an empty SupportedFormats. Both try methods return false with
 * default outputs for any input, and Encode always throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using Avalonia.Controls.Documents.Imaging;

/// <summary>
/// A codec with no format support, used in builds that have no image codec.
/// </summary>
internal sealed class NullImageCodec : IImageCodec
{
    public IReadOnlyCollection<ImageEncodeMode> SupportedFormats => Array.Empty<ImageEncodeMode>();

    public bool TryIdentify(ReadOnlyMemory<byte> imageData, out ImageHeader identifiedImage)
    {
        identifiedImage = default;
        return false;
    }

    public bool TryDecode(ReadOnlyMemory<byte> imageData, out PixelHolder pixels)
    {
        pixels = default;
        return false;
    }

    /// <summary>
    /// Callers can avoid this exception by checking SupportedFormats, which is always empty here.
    /// </summary>
    public ReadOnlyMemory<byte> Encode(PixelHolder pixels, ImageEncodeMode format, EncodeOptions? options = null)
    {
        throw new NotSupportedException("This build has no image codec: it was built without a SixLabors license, so no encode format is supported.");
    }
}
