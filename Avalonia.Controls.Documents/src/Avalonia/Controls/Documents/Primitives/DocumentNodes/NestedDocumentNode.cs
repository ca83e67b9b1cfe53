/*
 * Lays out the blocks of a nested FlowDocument as a stack and, when a positive footnote ordinal is
 * set, reserves a left padding column and draws the footnote number in it. Refresh clears the
 * cached marker state, rebuilds the base layout, then puts the marker back in the visual tree.
 * UpdateRenderingProperties sizes the column from the widest number the owning document can show.
 * MeasureContent builds or reuses the marker's text layout, and ArrangeContent places the marker
 * to the left of the content, level with the first child's content top.
 */
using System;
using System.Collections.Generic;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Media;
using Avalonia.Media.TextFormatting;
using Avalonia.VisualTree;

namespace Avalonia.Controls.Documents.Primitives.DocumentNodes;

/// <summary>
/// Renders a nested <see cref="FlowDocument"/>, supporting a marker column for footnote numbers.
/// </summary>
public sealed class NestedDocumentNode : StackLayoutNode
{
    private PageContext? _pageContext;
    private int _footnoteOrdinal;
    private double _footnoteMarkerColumnWidth;
    private ListMarkerVisual? _footnoteMarkerBlock;
    private string? _footnoteMarkerText;
    /// <summary>
    /// NaN never compares equal, so after a reset the next configure pass always rebuilds the
    /// marker layout.
    /// </summary>
    private double _footnoteMarkerFontSize = double.NaN;
    private FontFamily? _footnoteMarkerFontFamily;
    private IBrush? _footnoteMarkerForeground;

    private readonly FlowDocument _richTextElement;

    internal NestedDocumentNode(FlowDocument richTextElement)
    {
        _richTextElement = richTextElement;
    }

    internal FlowDocument FlowDocument => _richTextElement;
    internal PageContext? ActivePageContext
    {
        get => _pageContext;
        // Assigning the same context does nothing; any new value triggers a full Refresh.
        set
        {
            if (_pageContext == value) return;
            _pageContext = value;
            Refresh();
        }
    }
    /// <summary>
    /// Holds the number shown for this footnote; zero or less hides the marker and removes the
    /// column.
    /// </summary>
    internal int FootnoteCount
    {
        get => _footnoteOrdinal;
        set
        {
            if (_footnoteOrdinal == value) return;
            _footnoteOrdinal = value;
            Refresh();
        }
    }
    internal double NumberWidth => _footnoteMarkerColumnWidth;
    internal ListMarkerVisual? FootnoteHost => _footnoteMarkerBlock;

    public override TextModel.TextPointer ContentStart => FlowDocument.ContentStart;

    public override TextModel.TextPointer ContentEnd => FlowDocument.ContentEnd;

    internal override TextModel.TextDocument? Document => FlowDocument.RawTextDocument;

    /// <summary>Document the footnote number format and count are read from: the owner of a
    /// footnote, otherwise this document itself.</summary>
    private FlowDocument FootnoteFlow => (FlowDocument as Footnote)?.Owner ?? FlowDocument;

    protected override IEnumerable<RichTextElement> GetEnumerable() => FlowDocument.Blocks;

    protected override bool EmitsSyntheticLineWhenChildless => true;

    /// <summary>
    /// Detaching first clears the layout and the cache, so the rebuild cannot reuse stale marker
    /// text; afterwards the marker is re-added if it lost its visual parent.
    /// </summary>
    internal override void Refresh()
    {
        DetachFootnoteMarker();
        base.Refresh();
        AttachFootnoteMarker();
    }

    internal override void ResetRendering()
    {
        DetachFootnoteMarker();
        base.ResetRendering();
    }

    protected override void UpdateRenderingProperties()
    {
        // A positive ordinal turns the measured width into left padding, so the blocks move right
        // and leave room for the number.
        _footnoteMarkerColumnWidth = _footnoteOrdinal > 0
            ? MeasureFootnoteMarkerColumn()
            : 0d;

        Padding = new Thickness(_footnoteMarkerColumnWidth, 0, 0, 0);
        Margin = default;
    }

    protected override Size MeasureContent(Size availableSize)
    {
        if (_footnoteOrdinal > 0)
        {
            ConfigureFootnoteMarker();
        }

        return base.MeasureContent(availableSize);
    }

    protected override void ArrangeContent(Rect contentRect)
    {
        base.ArrangeContent(contentRect);

        // Nothing is placed unless a marker exists and has a text layout.
        if (_footnoteOrdinal <= 0 || _footnoteMarkerBlock is not { HasContent: true })
            return;

        double spacing = BreakMath.ComputeSmallSpace(GetFontSize(FootnoteFlow));
        // Right-aligns the number against the content with a small gap, clamped at zero: content X
        // 20, gap 3 and marker width 8 give X 9.
        double markerX = Math.Max(0, contentRect.X - spacing - _footnoteMarkerBlock.MarkerWidth);
        double markerY = contentRect.Y;
        // Uses the first child's content top, so the number sits on the first line's text rather
        // than on the top of the padded area.
        if (ChildNodes.Count > 0)
        {
            DocumentNode baseline = ChildNodes[0];
            markerY = baseline.Bounds.Y + baseline.GetContentTopOffset();
        }

        _footnoteMarkerBlock.Arrange(new Rect(
            markerX,
            markerY,
            _footnoteMarkerBlock.DesiredSize.Width,
            _footnoteMarkerBlock.DesiredSize.Height));
    }

    private double MeasureFootnoteMarkerColumn()
    {
        FlowDocument flowDocument = FootnoteFlow;
        FootnoteNumberFormat format = flowDocument.FootnoteNumberFormat;
        // Measures the largest ordinal in use, so every footnote of one owner gets the same column
        // width: ordinal 3 in a document with 12 footnotes is measured as 12.
        int maxFootnoteOrdinal = Math.Max(
            _footnoteOrdinal,
            flowDocument.IsDocumentNode ? flowDocument.Footnotes.Count : 0);
        TextRunProperties properties = TextNodeHelpers.CreateRunProperties(
            flowDocument,
            NumberMarkerHelper.GetFeaturesForFormat(format),
            FootnoteMarkerFontScale);

        double maxMarkerWidth = NumberMarkerHelper.MeasureNumberWidth(maxFootnoteOrdinal, format, properties);

        return BreakMath.ComputeMinimumSpace(GetFontSize(flowDocument), maxMarkerWidth);
    }

    /// <summary>
    /// Footnote numbers are drawn at two thirds of the font size.
    /// </summary>
    private const double FootnoteMarkerFontScale = 2.0 / 3.0;

    private static double GetFontSize(FlowDocument document) => document.GetValue(RichTextElement.FontSizeProperty);

    private void ConfigureFootnoteMarker()
    {
        FootnoteNumberFormat format = FootnoteFlow.FootnoteNumberFormat;
        string markerText = FootnoteNumbers.Format(_footnoteOrdinal, format);

        // Takes its font from the first block, so the number matches the body text; an empty
        // document uses its own values.
        AvaloniaObject? bodyContext = TextNodeHelpers.GetFirstElement(FlowDocument.Blocks);
        if (bodyContext == null)
        {
            bodyContext = FlowDocument;
        }

        double bodyFontSize = bodyContext.GetValue(RichTextElement.FontSizeProperty);
        FontFamily bodyFontFamily = bodyContext.GetValue(RichTextElement.FontFamilyProperty);
        IBrush? bodyForeground = bodyContext.GetValue(RichTextElement.ForegroundProperty);

        ListMarkerVisual markerBlock = EnsureFootnoteMarkerBlock();

        // Rebuilds the layout only if the text, size, family or brush differ from the cached
        // values; the brush is compared by reference, the family with Equals.
        bool attributesChanged = !markerBlock.HasContent
            || _footnoteMarkerText != markerText
            || _footnoteMarkerFontSize != bodyFontSize
            || !Equals(_footnoteMarkerFontFamily, bodyFontFamily)
            || !ReferenceEquals(_footnoteMarkerForeground, bodyForeground);

        if (attributesChanged)
        {
            TextRunProperties runProperties = TextNodeHelpers.CreateRunProperties(
                bodyContext,
                NumberMarkerHelper.GetFeaturesForFormat(format),
                FootnoteMarkerFontScale);

            markerBlock.SetTextLayout(NumberMarkerHelper.CreateTextLayout(markerText, runProperties));
            _footnoteMarkerText = markerText;
            _footnoteMarkerFontSize = bodyFontSize;
            _footnoteMarkerFontFamily = bodyFontFamily;
            _footnoteMarkerForeground = bodyForeground;
        }

        // Measuring with infinite space gives the natural size that ArrangeContent later uses.
        markerBlock.Measure(Size.Infinity);
    }

    private ListMarkerVisual EnsureFootnoteMarkerBlock()
    {
        // The marker is created once and added as both visual and logical child; later calls only
        // restore its visual parent.
        if (_footnoteMarkerBlock == null)
        {
            _footnoteMarkerBlock = new ListMarkerVisual();
            VisualChildren.Add(_footnoteMarkerBlock);
            LogicalChildren.Add(_footnoteMarkerBlock);
        }
        else
        {
            AttachFootnoteMarker();
        }

        return _footnoteMarkerBlock;
    }

    private void AttachFootnoteMarker()
    {
        // Re-adds only a marker that has no visual parent, so it is never added twice.
        if (_footnoteMarkerBlock != null && _footnoteMarkerBlock.GetVisualParent() == null)
        {
            VisualChildren.Add(_footnoteMarkerBlock);
        }
    }

    private void DetachFootnoteMarker()
    {
        _footnoteMarkerBlock?.SetTextLayout(null);
        _footnoteMarkerText = null;
        _footnoteMarkerFontSize = double.NaN;
        _footnoteMarkerFontFamily = null;
        _footnoteMarkerForeground = null;
    }
}
