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
    /// The formats <see cref="Encode"/> can write.
    /// </summary>
    System.Collections.Generic.IReadOnlyCollection<ImageEncodeMode> SupportedFormats { get; }

    System.Collections.Generic.IReadOnlyCollection<ImageEncodeMode> SupportedEncodings => SupportedFormats;

    /// <summary>
    /// Reads the size and format of encoded data without decoding it.
    /// </summary>
    bool TryIdentify(ReadOnlyMemory<byte> data, out ImageHeader header);

    /// <summary>
    /// Options are optional; a null value leaves the settings to the codec and the chosen mode.
    /// </summary>
    ReadOnlyMemory<byte> Encode(PixelHolder pixels, ImageEncodeMode mode, EncodeOptions? options = null);
}
