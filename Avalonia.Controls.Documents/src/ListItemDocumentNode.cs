/*
 * Lays out one list item's blocks, shifted right by the parent list's indent, and places a marker
 * in the gap to their left. MeasureMarkerWidth builds or reuses the marker: a drawn shape for
 * bullet styles and a text layout otherwise. It caches the style, number, level and font the
 * marker was built from, so the marker is rebuilt only when one of them changes. The parent list
 * calls it while computing its indent, and MeasureContent calls it again. ArrangeContent then
 * positions the marker from the parent's offset, spacing and alignment against the first child
 * block. Refresh and ResetRendering drop the marker and its cache, so the next measure rebuilds
 * it.
 */
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Media;
using Avalonia.Media.TextFormatting;
using Avalonia.VisualTree;

/// <summary>
/// Lays out one <see cref="ListItem"/>: its child blocks, plus its marker.
/// </summary>
internal class ListItemDocumentNode : StackLayoutNode
{
    /// <summary>
    /// Decimal markers get tabular figures so that digits have equal widths and numbers of the same
    /// length line up.
    /// </summary>
    private static readonly FontFeatureCollection s_tabularFigures = new()
    {
        new FontFeature { Tag = "tnum" }
    };

    private const double RelativeDiameter = 0.3;
    private const double RelativeStrokeThickness = 0.15;
    private const double MinimumStrokeThickness = 0.75;
    private const double RelativeBaselineReference = 0.3;

    /// <summary>
    /// The marker visual is created lazily and then kept; the fields below record what its current
    /// content was built from, and -1 or NaN mean "nothing built".
    /// </summary>
    private ListMarkerVisual? _markerVisual;
    private TextMarkerStyle _markerStyle;
    private FontFamily? _markerFontFamily;
    private double _contentWidth;
    private readonly ListItem _item;
    private int _markerIndex = -1;
    private int _markerLevel = -1;
    private double _markerFontSize = double.NaN;

    public ListItemDocumentNode(ListItem item) : base(item)
    {
        _item = item;
    }

    public ListItem Item => _item;

    /// <summary>
    /// True when this item draws no marker of its own.
    /// </summary>
    protected internal virtual bool IsMarkerSuppressed => false;

    protected override bool EmitsSyntheticLineWhenChildless => true;

    internal override void Refresh()
    {
        ClearMarker();
        base.Refresh();

        // If the marker visual has ended up without a visual parent after the base refresh, it is
        // attached again so it can render once it is rebuilt.
        if (_markerVisual != null && _markerVisual.GetVisualParent() == null)
        {
            VisualChildren.Add(_markerVisual);
        }
    }

    internal override void ResetRendering()
    {
        ClearMarker();
        base.ResetRendering();
    }

    private void ClearMarker()
    {
        // SetTextLayout(null) also clears a shape, so the visual has no content afterwards.
        // Resetting the cache fields together with it forces the next MeasureMarkerWidth to
        // rebuild.
        _markerVisual?.SetTextLayout(null);

        _markerStyle = TextMarkerStyle.None;
        _markerIndex = -1;
        _markerLevel = -1;
        _markerFontSize = double.NaN;
        _markerFontFamily = null;
    }

    internal double GetFontSize() => GetMarkerSourceElement().FontSize;

    /// <summary>
    /// The marker takes its styling from the first leaf inline of the first paragraph, or from the
    /// first block. It falls back to the item itself when the item has no blocks.
    /// </summary>
    private RichTextElement GetMarkerSourceElement() => TextNodeHelpers.GetFirstElement(Item.Blocks) ?? Item;

    private static ListMarkerShape CreateTextMarkerShape(TextMarkerStyle markerStyle, RichTextElement element)
    {
        var fontSize = element.FontSize;
        // Worked example at font size 16: diameter 4.8, stroke max(0.75, 0.72) = 0.75, and
        // baseline offset 2.4 + 4.8 = 7.2.
        var diameter = fontSize * RelativeDiameter;
        var strokeThickness = System.Math.Max(
            MinimumStrokeThickness,
            diameter * RelativeStrokeThickness);
        var baselineOffset = diameter * 0.5
                             + fontSize * RelativeBaselineReference;
        var foreground = element.Foreground ?? Brushes.Black;

        return new ListMarkerShape(
            ToShapeKind(markerStyle),
            diameter,
            strokeThickness,
            foreground,
            baselineOffset);
    }

    private static ListMarkerShapeKind ToShapeKind(TextMarkerStyle markerStyle)
    {
        // Disc, and any style not listed here, maps to a filled disc.
        return markerStyle switch
        {
            TextMarkerStyle.Circle => ListMarkerShapeKind.Circle,
            TextMarkerStyle.Square => ListMarkerShapeKind.Square,
            TextMarkerStyle.Box => ListMarkerShapeKind.Box,
            _ => ListMarkerShapeKind.Disc,
        };
    }

    internal virtual double MeasureMarkerWidth()
    {
        // Every path that yields no marker clears it, so a stale marker is not measured or
        // arranged.
        if (IsMarkerSuppressed)
        {
            ClearMarker();
            return 0;
        }

        if (ParentNode is not ListDocumentNode listNode)
        {
            ClearMarker();
            return 0;
        }

        var list = listNode.ListSource;
        var markerStyle = list.MarkerStyle;

        if (markerStyle == TextMarkerStyle.None)
        {
            ClearMarker();
            return 0;
        }

        // A node index below 0 falls back to searching the list's items. The number shown is
        // StartIndex plus this index, for example StartIndex 1 and index 2 give 3.
        var markerIndex = NodeIndex >= 0 ? NodeIndex : list.ListItems.IndexOf(Item);
        var markerNumber = list.StartIndex + markerIndex;
        var markerLevel = listNode.Level;
        var markerVisual = EnsureMarkerVisual();
        var markerSourceElement = GetMarkerSourceElement();
        var currentFontSize = markerSourceElement.FontSize;
        var currentFontFamily = markerSourceElement.FontFamily;

        // Any change in content presence, style, number, level, font size or font family rebuilds
        // the marker; otherwise the existing shape or layout is only measured again.
        var markerInvalidated = !markerVisual.HasContent
            || _markerStyle != markerStyle
            || _markerIndex != markerNumber
            || _markerLevel != markerLevel
            || _markerFontSize != currentFontSize
            || !Equals(_markerFontFamily, currentFontFamily);

        if (markerInvalidated)
        {
            if (MarkerTextSource.IsBulletStyle(markerStyle))
            {
                markerVisual.SetShape(CreateTextMarkerShape(markerStyle, markerSourceElement));
            }
            else
            {
                var fontFeatures = markerStyle == TextMarkerStyle.Decimal ? s_tabularFigures : null;
                var runProperties = TextNodeHelpers.CreateRunProperties(markerSourceElement, fontFeatures, 1);
                var paragraphProperties = new GenericTextParagraphProperties(
                    Item.FlowDirection,
                    Item.TextAlignment,
                    true,
                    false,
                    runProperties,
                    TextWrapping.Wrap,
                    Item.LineHeight,
                    0,
                    0);

                // The marker text for the number and level comes from ListMarkerPlacement. The
                // resulting layout is handed to the visual, which disposes of the layout it held
                // before.
                var markerPlacement = new ListMarkerPlacement(list, markerSourceElement, markerNumber, markerLevel);
                var textLayout = new TextLayout(markerPlacement.CreateMarker(paragraphProperties).TextSource, paragraphProperties);
                markerVisual.SetTextLayout(textLayout);
            }

            _markerStyle = markerStyle;
            _markerIndex = markerNumber;
            _markerLevel = markerLevel;
            _markerFontSize = currentFontSize;
            _markerFontFamily = currentFontFamily;
        }

        // Measuring with infinite space makes the desired width equal to the marker's natural
        // width, which the parent list uses to size its indent.
        markerVisual.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        return markerVisual.DesiredSize.Width;
    }

    protected override Size MeasureContent(Size availableSize)
    {
        // An item outside a list is given no size and no marker.
        if (ParentNode is not ListDocumentNode { IndentWidth: var zoneLeading })
        {
            ClearMarker();
            return default;
        }

        MeasureMarkerWidth();

        // Children get the available width minus the indent, for example 200 − 24 = 176. If the
        // indent uses up all of that width, children are measured unconstrained.
        var effectiveWidth = availableSize.Width - zoneLeading;
        var childAvailableWidth = effectiveWidth > 0 ? effectiveWidth : double.PositiveInfinity;

        var innerSize = base.MeasureContent(new Size(childAvailableWidth, availableSize.Height));
        // The content width is stored so that arrange never gives the children less width than
        // they measured at.
        _contentWidth = innerSize.Width;

        return new Size(innerSize.Width + zoneLeading, innerSize.Height);
    }

    protected override void ArrangeContent(Rect finalRect)
    {
        var zoneLeading = (ParentNode as ListDocumentNode)?.IndentWidth ?? 0;

        if (zoneLeading > 0)
        {
            // Content starts after the indent and is at least as wide as measured, even when the
            // final width is narrower.
            var innerWidth = System.Math.Max(_contentWidth, finalRect.Width - zoneLeading);
            var innerRect = new Rect(finalRect.X + zoneLeading, finalRect.Y, innerWidth, finalRect.Height);
            base.ArrangeContent(innerRect);
        }
        else
        {
            base.ArrangeContent(finalRect);
        }

        if (zoneLeading > 0)
        {
            if (_markerVisual?.HasContent ?? false)
            {
                var markerWidth = _markerVisual.DesiredSize.Width;
                var markerHeight = _markerVisual.DesiredSize.Height;
                var contentLeft = finalRect.X + zoneLeading;
                var listNode = ParentNode as ListDocumentNode;
                var markerOffset = listNode?.MarkerOffset ?? zoneLeading;
                var alignRight = listNode != null && listNode.MarkerAlignment == TextAlignment.Right;
                var markerSpacing = listNode != null ? listNode.MarkerSpacing : 0;

                double markerX, markerY;

                // The marker is anchored to the first child block's content edge. Its baseline is
                // placed at that block's middle offset.
                if (ChildNodes.Count > 0)
                {
                    var firstChild = ChildNodes[0];
                    var childLeft = firstChild.Bounds.X + firstChild.GetZeroOffset();
                    // Worked example with the content edge at 100: left alignment with offset 24
                    // puts the marker at 76. Right alignment with spacing 4 and marker width 10
                    // puts it at 86, so it ends 4 before the text.
                    markerX = alignRight ? childLeft - markerSpacing - _markerVisual.MarkerWidth : childLeft - markerOffset;
                    markerY = firstChild.Bounds.Y + firstChild.GetMiddleOffset() - _markerVisual.Baseline;
                }
                else
                {
                    markerX = alignRight ? contentLeft - markerSpacing - _markerVisual.MarkerWidth : contentLeft - markerOffset;
                    // An item with no child nodes centres the marker vertically in the item's
                    // rectangle.
                    markerY = finalRect.Y + finalRect.Height * 0.5 - markerHeight * 0.5;
                }

                _markerVisual.Arrange(new Rect(markerX, markerY, markerWidth, markerHeight));
            }
        }
    }

    protected override IEnumerable<RichTextElement> GetEnumerable()
    {
        return Item.Blocks;
    }

    private ListMarkerVisual EnsureMarkerVisual()
    {
        if (_markerVisual != null)
        {
            return _markerVisual;
        }

        _markerVisual = new ListMarkerVisual();
        // Added once, to both the visual and logical children, when first needed.
        VisualChildren.Add(_markerVisual);
        LogicalChildren.Add(_markerVisual);
        return _markerVisual;
    }
}
