#nullable enable

using System;
using Avalonia.Controls.Documents.Imaging;

/// <summary>
/// Converts between encoded image bytes and pixels.
/// </summary>
internal interface IImageCodec
{
    /// <summary>
    /// Returns false rather than throwing when the data cannot be decoded.
    /// </summary>
    bool TryDecode(ReadOnlyMemory<byte> data, out PixelHolder pixels);

    /// <summary>
    /// Options are optional; a null value leaves the settings to the codec and the chosen mode.
    /// </summary>
    ReadOnlyMemory<byte> Encode(PixelHolder pixels, ImageEncodeMode mode, EncodeOptions? options = null);
}
