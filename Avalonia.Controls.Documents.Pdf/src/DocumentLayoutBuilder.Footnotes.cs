using System;
using System.Collections.Generic;
using System.Threading;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Media.Immutable;

internal sealed partial class DocumentLayoutBuilder
{
    /// <summary>
    /// Lays out the footnote <paramref name="content"/> as a band <paramref name="width"/> wide: its
    /// body hangs <paramref name="indent"/> in, and the note's <paramref name="number"/> ends
    /// <paramref name="gap"/> before the body, on its first line.
    /// </summary>
    private static BandBlock LayoutFootnote(DocumentSnapshot content, DocumentSnapshot document, double width, int number,
        FootnoteNumberFormat format, double indent, double gap, CancellationToken cancellationToken)
    {
        // References inside the note are numbered from the main document's footnote list.
        var builder = new DocumentLayoutBuilder(content, width, cancellationToken, null, document);
        var context = default(LayoutContext);
        context.Push(content.Root);
        var bodyWidth = Math.Max(0, width - indent);

        foreach (var block in content.Root.Children)
        {
            builder.LayoutBlock(block, indent, bodyWidth, context, 0);
        }

        var band = new BandBlock { Width = width, Height = builder._cursorY };
        band.Lines.AddRange(builder._lines);
        band.PendingLines.AddRange(builder._markerLines);
        band.Markers.AddRange(builder._markerShapes);
        band.Boxes.AddRange(builder._shapes);
        band.Links.AddRange(builder._links);

        Dictionary<uint, ImmutableSolidColorBrush>? brushCache = null;
        var properties = FootnoteMarkerProperties(context.Resolve(DefaultRunProperties(), ref brushCache), format);
        var marker = NumberMarkerHelper.CreateTextLayout(FootnoteNumbers.Format(number, format), properties);

        if (marker.TextLines.Count > 0)
        {
            var top = builder._lines.Count > 0 ? builder._lines[0].Top : 0;
            var left = Math.Max(0, indent - gap - marker.Width);
            band.PendingLines.Add(new LineLayout(new ParagraphLayout(content.Root, marker, left, top), marker.TextLines[0], top));
        }

        return band;
    }
}
