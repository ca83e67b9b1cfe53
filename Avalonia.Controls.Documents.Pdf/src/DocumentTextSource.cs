using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Media.TextFormatting;

/// <summary>
/// Feeds the text of one snapshot paragraph to the formatter for PDF layout; indices are relative
/// to the paragraph start.
/// </summary>
internal sealed class DocumentTextSource : ITextSource
{
    private readonly DocumentSnapshot _document;
    private readonly SnapshotNode _paragraph;
    private readonly TextRunProperties _properties;
    private readonly double _width;
    private readonly TextOptionSet _options;
    private readonly Func<PageNumberFieldKind, int?>? _pageNumberCallback;
    /// <summary>The document whose footnote list numbers the references; the paragraph's own document when null.</summary>
    private readonly DocumentSnapshot? _footnoteSource;
    private Dictionary<uint, ImmutableSolidColorBrush>? _brushCache;

    public DocumentTextSource(DocumentSnapshot document, SnapshotNode paragraph, TextRunProperties properties, double width,
        TextOptionSet options, Func<PageNumberFieldKind, int?>? pageNumberCallback, DocumentSnapshot? footnoteSource)
    {
        _document = document;
        _paragraph = paragraph;
        _properties = properties;
        _width = width;
        _options = options;
        _pageNumberCallback = pageNumberCallback;
        _footnoteSource = footnoteSource;
    }

    public TextRun? GetTextRun(int textSourceIndex)
    {
        if (textSourceIndex >= _paragraph.Length)
            return new TextEndOfParagraph();

        var offset = _paragraph.StartOffset + textSourceIndex;
        var context = default(LayoutContext);
        var node = _paragraph;

        // The leaf holding the offset is found by descending; the inline formatting on the way
        // is laid over the paragraph's.
        while (node.Children.Count > 0)
        {
            SnapshotNode? next = null;

            foreach (var child in node.Children)
            {
                if (offset >= child.StartOffset && offset < child.EndOffset)
                {
                    next = child;
                    break;
                }
            }

            // Text no child covers, such as the paragraph's closing separator, ends it.
            if (next is null)
                return new TextEndOfParagraph();

            context.Push(next);
            node = next;
        }

        var properties = context.Resolve(_properties, ref _brushCache);
        var length = node.EndOffset - offset;

        switch (node)
        {
            case ImageSnapshotNode image:
                return new ImageRun(image, ImageRun.MeasureImage(image, PaintSize(image), _width), properties);
            case PageNumberFieldSnapshotNode field:
                return new LineContainerRun(FootnoteNumbers.ToInvariantString(_pageNumberCallback?.Invoke(field.FieldKind) ?? 1), properties, length);
            case FootnoteReferenceSnapshotNode reference:
                var ordinal = (_footnoteSource ?? _document).GetFootnoteOrdinal(reference.NoteId);
                var format = (_footnoteSource ?? _document).DocumentFormatting.FootnoteNumberFormat;
                // The reference shows its note's number raised and at two thirds of the size.
                var markerProperties = new GenericTextRunProperties(properties.Typeface,
                    properties.FontRenderingEmSize * NumberMarkerHelper.TwoThirdsRatio, null, properties.ForegroundBrush, null,
                    BaselineAlignment.Superscript, null, NumberMarkerHelper.GetFeaturesForFormat(format));
                return new LineContainerRun(FootnoteNumbers.Format(ordinal, format), markerProperties, length);
        }

        if (node.Kind == TextDocumentNodeKind.LineBreak)
            return new TextEndOfLine(length);

        var text = _document.GetTextMemory(offset, length);
        return text.IsEmpty ? new TextEndOfParagraph() : new TextCharacters(ParagraphTextSource2.EnsureOwnedMemory(text), properties);
    }

    /// <summary>The image's own pixel size, which gives an unauthored side its aspect ratio.</summary>
    private Size? PaintSize(ImageSnapshotNode image)
    {
        if (!image.Pixels.IsEmpty)
            return new Size(image.Pixels.Size.Width, image.Pixels.Size.Height);

        return _options.TryReadHeader(image.ImageData, out var info) ? new Size(info.Size.Width, info.Size.Height) : null;
    }
}
