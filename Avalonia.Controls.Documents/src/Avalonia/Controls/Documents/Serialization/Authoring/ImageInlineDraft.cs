using System;
using System.Collections.Generic;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Serialization.Authoring;

/// <summary>
/// An image: its encoded bytes, or the URI it is loaded from.
/// </summary>
public sealed class ImageInlineDraft : InlineDraft
{
    public ImageInlineDraft(ReadOnlyMemory<byte> imageData, string imageMimeType, double widthPx = double.NaN,
        double heightPx = double.NaN, string? alt = null)
        : this(TextDocumentNodeKind.Image, imageData, imageMimeType, widthPx, heightPx, alt)
    {
    }

    public ImageInlineDraft(TextDocumentNodeKind kind, ReadOnlyMemory<byte> imageData, string imageMimeType,
        double width = double.NaN, double height = double.NaN, string? AltText = null)
        : base(kind, default, default)
    {
        ImageData = imageData;
        ImageMimeType = imageMimeType ?? throw new ArgumentNullException(nameof(imageMimeType));
        Width = width;
        Height = height;
        this.AltText = AltText;
    }

    public ReadOnlyMemory<byte> ImageData { get; }

    public string ImageMimeType { get; }

    public double Width { get; set; }

    public double Height { get; set; }

    public string? AltText { get; set; }

    public string? SourceUri { get; set; }
}
