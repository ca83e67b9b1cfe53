/*
 * Holds the layout state the partial builder shares: one vertical cursor and the output lists
 * every layout method appends to. LayoutWithConstraint drives it. It lays out each top-level block
 * at indent 0 and records page breaks, keep rules and constraint changes by line index as it goes.
 * It then lays out footnotes at the width in force where each one is referenced. The finished
 * lists, band bounds and footnote layouts are copied into a ContentFlow, and each call creates its
 * own builder.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Avalonia;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Media.TextFormatting;

/// <summary>
/// Lays a <see cref="DocumentSnapshot"/> out into one shared column of positioned paragraphs,
/// lines, chrome shapes, hyperlink regions and list markers.
/// </summary>
internal sealed partial class DocumentLayoutBuilder
{
    /// <summary>
    /// Bullet side length as a fraction of the item's em size.
    /// </summary>
    private const double MarkerShapeSize = 0.3;
    /// <summary>
    /// Bullet stroke as a fraction of the bullet size, never below MinimumStrokeThickness.
    /// </summary>
    private const double MarkerStrokeFactor = 0.15;
    private const double MinimumStrokeThickness = 0.75;
    /// <summary>
    /// How far the bullet's centre sits above the baseline, in em.
    /// </summary>
    private const double MarkerShapeRise = 0.3;
    /// <summary>
    /// Gap between a marker and the item text, in em.
    /// </summary>
    private const double MarkerGapFactor = 0.25;

    /// <summary>
    /// OpenType tnum feature: digits take equal widths.
    /// </summary>
    private static readonly FontFeatureCollection TabularNumbers = new() { new FontFeature { Tag = "tnum" } };

    private readonly DocumentSnapshot _document;
    private readonly double _maxWidth;
    private readonly CancellationToken _cancellationToken;
    /// <summary>
    /// Top of the next block. Every layout method reads and advances it, and table cells reset it
    /// while they are measured.
    /// </summary>
    private double _cursorY;
    private readonly Func<PageNumberFieldKind, int?>? _pageNumberCallback;
    private readonly DocumentSnapshot? _footnoteCounterfactual;
    private readonly TextOptionSet _textOptions = TextOptionDefaults.Default;
    private readonly List<ParagraphLayout> _paragraphs = new();
    private readonly List<LineLayout> _lines = new();
    private readonly List<AnchoredShape> _shapes = new();
    private readonly List<HyperlinkRegion> _links = new();
    private readonly List<LineLayout> _markerLines = new();
    private readonly List<PdfListMarker> _markerShapes = new();
    /// <summary>
    /// Indices of lines that must start a new page.
    /// </summary>
    private readonly HashSet<int> _pageBreakLines = new();
    /// <summary>
    /// Vertical extent of each table band, keyed by band id.
    /// </summary>
    private readonly Dictionary<int, (double Top, double Bottom)> _bandBounds = new();
    /// <summary>
    /// Line index and note id of each footnote reference, in document order.
    /// </summary>
    private readonly List<(int Index, int NoteId)> _footnoteRefIndices = new();
    private readonly Dictionary<int, BandBlock> _footnoteLayouts = new();
    /// <summary>
    /// Band ids start at 1 and increase for each row band of every table.
    /// </summary>
    private int _nextBandId = 1;

    private DocumentLayoutBuilder(DocumentSnapshot document, double viewportWidth, CancellationToken cancellationToken,
        Func<PageNumberFieldKind, int?>? pageNumberCallback = null, DocumentSnapshot? footnoteCounterfactual = null)
    {
        _document = document;
        _maxWidth = viewportWidth;
        _cancellationToken = cancellationToken;
        _pageNumberCallback = pageNumberCallback;
        _footnoteCounterfactual = footnoteCounterfactual;
    }

    /// <summary>
    /// Lays out <paramref name="document"/> for a content-column width of <paramref name="viewportWidth"/>
    /// as one shared column of unbounded height.
    /// </summary>
    public static ContentFlow LayoutDocument(DocumentSnapshot document, double viewportWidth,
        CancellationToken cancellationToken = default, DocumentSnapshot? footnoteForegroundSource = null) =>
        LayoutWithConstraint(
            document,
            new LayoutConstraint(new Size(viewportWidth, double.PositiveInfinity), default(Thickness)),
            null,
            cancellationToken,
            null,
            footnoteForegroundSource);

    /// <summary>
    /// Lays out every top-level block of <paramref name="document"/>; a <paramref name="constraintSelector"/>
    /// may give single blocks their own constraint, which also starts a page break around them.
    /// </summary>
    public static ContentFlow LayoutWithConstraint(DocumentSnapshot document, LayoutConstraint constraint,
        Func<SnapshotNode, LayoutConstraint?>? constraintSelector, CancellationToken cancellationToken = default,
        Func<PageNumberFieldKind, int?>? pageNumberCallback = null, DocumentSnapshot? footnoteForegroundSource = null)
    {
        var builder = new DocumentLayoutBuilder(document, constraint.ContentWidth, cancellationToken, pageNumberCallback, footnoteForegroundSource);
        var context = default(LayoutContext);
        context.Push(document.Root);
        var keeps = new List<BlockKeepInfo>();
        var constraintStarts = new List<(int LineIndex, LayoutConstraint Constraint)>();
        var first = true;
        var previousConstrained = false;

        foreach (var block in document.Root.Children)
        {
            // A block the selector returns a constraint for is laid out at that constraint's
            // width. Page breaks go before it and before the block after it, except at the very
            // start.
            var selected = constraintSelector == null ? null : constraintSelector(block);
            var constrained = selected.HasValue;
            var blockConstraint = selected.GetValueOrDefault(constraint);
            var lineStart = builder._lines.Count;

            if (!first && (constrained || previousConstrained))
            {
                builder._pageBreakLines.Add(lineStart);
            }

            // Constraint starts are recorded only when a selector exists: for the first block,
            // each constrained block and each block that follows one. Example: blocks A, B
            // (constrained) and C yield starts at the first lines of A, B and C, with breaks
            // before B and C.
            if (constraintSelector != null && (first || constrained || previousConstrained))
            {
                constraintStarts.Add((lineStart, blockConstraint));
            }

            builder.LayoutBlock(block, 0, blockConstraint.ContentWidth, context, 0);

            var formatting = (block as BlockSnapshotNode)?.BlockFormatting ?? default(BlockFormatting);
            // The last flag is true when the block starts on a break, whether the break came from
            // a constraint or from its own PageBreakBefore, since both record lineStart.
            keeps.Add(new BlockKeepInfo(
                lineStart,
                builder._lines.Count,
                formatting.KeepTogether.GetValueOrDefault(),
                formatting.KeepWithNext.GetValueOrDefault(),
                builder._pageBreakLines.Contains(lineStart)));

            first = false;
            previousConstrained = constrained;
        }

        if (document.Footnotes.Count > 0)
        {
            var numberFormat = document.DocumentFormatting.FootnoteNumberFormat;
            var noteContext = default(LayoutContext);
            noteContext.Push(document.Root);
            Dictionary<uint, ImmutableSolidColorBrush>? brushCache = null;
            var bodyProperties = noteContext.Resolve(DefaultRunProperties(), ref brushCache);
            // The marker gutter is measured for the highest note number, at two thirds of the body
            // size.
            var markerWidth = NumberMarkerHelper.MeasureNumberWidth(document.Footnotes.Count, numberFormat, FootnoteMarkerProperties(bodyProperties, numberFormat));
            var noteIndent = BreakMath.ComputeMinimumSpace(bodyProperties.FontRenderingEmSize, markerWidth);
            var noteGap = BreakMath.ComputeSmallSpace(bodyProperties.FontRenderingEmSize);

            for (var i = 0; i < document.Footnotes.Count; i++)
            {
                var note = document.Footnotes[i];
                var noteWidth = NoteWidth(builder._footnoteRefIndices, constraintStarts, constraint, note.NoteId);
                // Notes are numbered from 1 in the order of document.Footnotes and stored by note
                // id.
                builder._footnoteLayouts[note.NoteId] = LayoutFootnote(note.Content, document, noteWidth, i + 1, numberFormat, noteIndent, noteGap, cancellationToken);
            }
        }

        // The flow's height is the cursor after the last block.
        var flow = new ContentFlow(constraint.ContentWidth, builder._cursorY, builder._paragraphs, builder._lines, builder._shapes, builder._links);
        flow.MarkerLines.AddRange(builder._markerLines);
        flow.MarkerShapes.AddRange(builder._markerShapes);
        flow.BlockKeeps.AddRange(keeps);
        flow.ConstraintStarts.AddRange(constraintStarts);
        flow.FootnoteReferences.AddRange(builder._footnoteRefIndices);

        foreach (var line in builder._pageBreakLines)
        {
            flow.PageBreakLines.Add(line);
        }

        foreach (var band in builder._bandBounds)
        {
            flow.BandBounds[band.Key] = band.Value;
        }

        foreach (var note in builder._footnoteLayouts)
        {
            flow.Footnotes[note.Key] = note.Value;
        }

        return flow;
    }

    /// <summary>
    /// The content width in force at the line that references <paramref name="noteId"/>.
    /// </summary>
    private static double NoteWidth(List<(int Index, int NoteId)> references,
        List<(int LineIndex, LayoutConstraint Constraint)> constraintStarts, LayoutConstraint constraint, int noteId)
    {
        if (constraintStarts.Count == 0)
        {
            return constraint.ContentWidth;
        }

        var lineIndex = -1;

        // Only the first reference to a note counts. A note that is never referenced uses the base
        // width.
        foreach (var reference in references)
        {
            if (reference.NoteId == noteId)
            {
                lineIndex = reference.Index;
                break;
            }
        }

        if (lineIndex < 0)
        {
            return constraint.ContentWidth;
        }

        var current = constraint;

        foreach (var start in constraintStarts)
        {
            if (start.LineIndex > lineIndex)
            {
                break;
            }

            current = start.Constraint;
        }

        return current.ContentWidth;
    }

    internal static TextRunProperties DefaultRunProperties() =>
        new GenericTextRunProperties(Typeface.Default, 12, null, Brushes.Black, null, BaselineAlignment.Baseline, null, null);

    /// <summary>
    /// Footnote numbers use two thirds of the body size, 8 for a 12 body, with the font features
    /// for the chosen number format.
    /// </summary>
    private static TextRunProperties FootnoteMarkerProperties(TextRunProperties properties, FootnoteNumberFormat format) =>
        new GenericTextRunProperties(
            properties.Typeface,
            properties.FontRenderingEmSize * (2.0 / 3.0),
            null,
            properties.ForegroundBrush,
            null,
            BaselineAlignment.Baseline,
            null,
            NumberMarkerHelper.GetFeaturesForFormat(format));

    /// <summary>
    /// True when any direct child is a block.
    /// </summary>
    private static bool HasBlockChild(SnapshotNode node)
    {
        foreach (var child in node.Children)
        {
            if (child.IsBlock)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Null becomes a zero thickness and each NaN side becomes 0, so the box arithmetic never
    /// produces NaN.
    /// </summary>
    internal static Thickness NormalizeThickness(Thickness? thickness)
    {
        if (thickness is not { } value)
        {
            return default;
        }

        return new Thickness(
            double.IsNaN(value.Left) ? 0 : value.Left,
            double.IsNaN(value.Top) ? 0 : value.Top,
            double.IsNaN(value.Right) ? 0 : value.Right,
            double.IsNaN(value.Bottom) ? 0 : value.Bottom);
    }
}
