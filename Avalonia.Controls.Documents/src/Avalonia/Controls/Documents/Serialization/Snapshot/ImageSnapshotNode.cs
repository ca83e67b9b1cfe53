/*
 * Snapshot node for an embedded image, with its kind supplied by the caller. It keeps the encoded
 * bytes with their MIME type, the width and height, an optional alt text and source URI, and a
 * PixelHolder value.
 */
using System;
using Avalonia.Controls.Documents.Imaging;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;

namespace Avalonia.Controls.Documents.Serialization.Snapshot;

public sealed class ImageSnapshotNode : SnapshotNode
{
    internal ImageSnapshotNode(
        TextDocumentNodeKind kind,
        int startOffset,
        int length,
        SnapshotNodeChildren children,
        ReadOnlyMemory<byte> imageData,
        string imageMimeType,
        double width,
        double height,
        TextElementFormatting textElementFormatting = default,
        string? altText = null,
        string? sourceUri = null,
        PixelHolder pixels = default)
        : base(kind, startOffset, length, children, textElementFormatting)
    {
        ImageData = imageData;
        // Only the MIME type is checked for null; every other value is stored exactly as passed.
        ImageMimeType = imageMimeType ?? throw new ArgumentNullException(nameof(imageMimeType));
        Width = width;
        Height = height;
        AltText = altText;
        SourceUri = sourceUri;
        Pixels = pixels;
    }

    /// <summary>
    /// ReadOnlyMemory is a view over the caller's buffer, so assigning it here does not copy the
    /// image bytes.
    /// </summary>
    public ReadOnlyMemory<byte> ImageData { get; }
    public string ImageMimeType { get; }
    public double Width { get; }
    public double Height { get; }
    public string? AltText { get; }
    public string? SourceUri { get; }

    public PixelHolder Pixels { get; }
}
