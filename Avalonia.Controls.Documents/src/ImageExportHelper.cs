using System;
using System.Collections.Generic;
using Avalonia.Controls.Documents.Imaging;
using Avalonia.Controls.Documents.Serialization;
using Avalonia.Controls.Documents.Serialization.Snapshot;

internal static class ImageExportHelper
{
    /// <summary>
    /// One shared codec both decodes stored image bytes and encodes pixels in the fallback format.
    /// </summary>
    private static readonly IImageCodec MixedTranscoder = ImageCodecProvider.Codec;

    /// <summary>
    /// Determines the best encoding and format to use for an inline image, transcoding if needed.
    /// </summary>
    /// <param name="img">
    /// An inline image node in which either the encoded data or the decoded pixel data is set.
    /// </param>
    /// <param name="supportedFormats">
    /// An enumerable list of the encoding formats that are supported by the output serializer.
    /// </param>
    /// <param name="fallbackEncodingFormat">
    /// The preferred encoding format if no other compatible format can be found.
    /// </param>
    /// <param name="options">
    /// Serializer options to control transcoding behavior.
    /// </param>
    /// <param name="outEncodedData">
    /// A read-only reference to the encoded image data, if the data can be written and it was found.
    /// </param>
    /// <param name="outFormat">
    /// The <see cref="ImageEncodeMode"/> of <c>outEncodedData</c>.
    /// </param>
    /// <returns>
    /// True if we can write the image, or if <c>ImageEncodingPolicy</c> allows an alteration to
    /// create one — false if the image cannot be written in the provided supported formats.
    /// </returns>
    public static bool TryGetImageBytes(
        ImageSnapshotNode img,
        IReadOnlyCollection<ImageEncodeMode> supportedFormats,
        ImageEncodeMode fallbackEncodingFormat,
        DocumentSerializerOptions options,
        out ReadOnlyMemory<byte> outEncodedData,
        out ImageEncodeMode outFormat)
    {
        // Outputs are set first, so every false return leaves empty data and the Default format.
        outEncodedData = default;
        outFormat = ImageEncodeMode.Default;
        // without encoded data, encode the raw pixels
        if (img.ImageData.IsEmpty)
        {
            var rawPixels = img.Pixels;
            // Pixels are encoded only when transcoding is allowed and the codec can write the
            // fallback format. supportedFormats is not consulted on this path.
            if (
                !rawPixels.IsEmpty
                && options.ImageEncodingPolicy == ImageEncodingPolicy.PreserveOrTranscode
                && ContainsFormat(MixedTranscoder.SupportedEncodings, fallbackEncodingFormat))
            {
                outEncodedData = MixedTranscoder.Encode(
                    img.Pixels,
                    fallbackEncodingFormat,
                    null);
                outFormat = fallbackEncodingFormat;
                return true;
            }
            return false;
        }

        // try if we can find the format
        if (MimeTypeToImageFormat(img.ImageMimeType) is { } inputEncodingFormat
            && ContainsFormat(supportedFormats, inputEncodingFormat))
        {
            // Stored bytes are passed through as they are when their MIME type maps to a format
            // the serializer lists. The memory is shared, not copied.
            outEncodedData = img.ImageData;
            outFormat = inputEncodingFormat;
            return true;
        }

        // otherwise, transcode away
        if (options.ImageEncodingPolicy == ImageEncodingPolicy.PreserveOrTranscode
            && ContainsFormat(MixedTranscoder.SupportedEncodings, fallbackEncodingFormat)
            && MixedTranscoder.TryDecode(img.ImageData, out var pixels))
        {
            // Reached when the MIME type is unknown or not in supportedFormats. If the codec
            // cannot decode the stored bytes, the method falls through to false.
            outEncodedData = MixedTranscoder.Encode(pixels, fallbackEncodingFormat, null);
            outFormat = fallbackEncodingFormat;
            return true;
        }

        return false;
    }

    private static bool ContainsFormat(
        IReadOnlyCollection<ImageEncodeMode> supportedFormats,
        ImageEncodeMode testEncodingFormat)
    {
        foreach (var format in supportedFormats)
        {
            if (format == testEncodingFormat)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Matching is exact and case-sensitive, so "image/PNG" or an unknown type yields null, and so
    /// does a null MIME type.
    /// </summary>
    private static ImageEncodeMode? MimeTypeToImageFormat(string mimeType) => mimeType switch
    {
        "image/png" => ImageEncodeMode.Default,
        "image/jpg" or "image/jpeg" => ImageEncodeMode.Lossless,
        "image/gif" => ImageEncodeMode.Lossy,
        "image/bmp" => ImageEncodeMode.Fast,
        "image/tiff" => ImageEncodeMode.Maximum,
        "image/webp" => ImageEncodeMode.Custom,
        _ => null
    };

    /// <summary>
    /// The name the DOCX writer uses for <see cref="TryGetImageBytes"/>.
    /// </summary>
    public static bool TryEncode(
        ImageSnapshotNode img,
        IReadOnlyCollection<ImageEncodeMode> supportedFormats,
        ImageEncodeMode fallbackEncodingFormat,
        DocumentSerializerOptions options,
        out ReadOnlyMemory<byte> outEncodedData,
        out ImageEncodeMode outFormat) =>
        TryGetImageBytes(img, supportedFormats, fallbackEncodingFormat, options, out outEncodedData, out outFormat);
}
