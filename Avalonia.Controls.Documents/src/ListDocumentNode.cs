/*
 * Measures a list's stack of items and works out the geometry its items share: nesting level,
 * indent width, marker offset, marker spacing and marker alignment. MeasureContent sets Level
 * first. It then asks every item node for its marker width, and only after that lets the base
 * stack measure the items. Each item therefore finds the final level and indent on its parent when
 * it measures and arranges itself.
 */
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Media;

/// <summary>
/// Lays out one <see cref="List"/> body: a stack of <see cref="ListItemDocumentNode"/>s.
/// </summary>
internal class ListDocumentNode : StackLayoutNode
{
    // Gap between the widest marker and the item content, as a fraction of the font size.
    private const double MarkerSpacingRatio = 0.25;

    private readonly List _list;

    public ListDocumentNode(List list) : base(list)
    {
        _list = list;
    }

    public List ListSource => _list;

    /// <summary>
    /// Nesting depth of this list; 0 for a list that is not inside another list's item.
    /// </summary>
    public int Level { get; private set; }

    internal double IndentWidth { get; private set; }

    internal double MarkerOffset { get; private set; }

    internal double MarkerSpacing { get; private set; }

    internal TextAlignment MarkerAlignment { get; private set; }

    protected override void UpdateRenderingProperties()
    {
        base.UpdateRenderingProperties();

        // The list's left padding is read in MeasureContent as the indent width, and item nodes
        // apply that indent themselves, so this node keeps no left padding of its own.
        if (Padding.Left != 0)
        {
            Padding = new Thickness(0, Padding.Top, Padding.Right, Padding.Bottom);
        }
    }

    protected override Size MeasureContent(Size availableSize)
    {
        // Level is set before the marker loop because MeasureMarkerWidth reads it. A list directly
        // under another list's item is one level deeper; every other list is level 0.
        if (ParentNode is ListItemDocumentNode { ParentNode: ListDocumentNode parentList })
        {
            Level = parentList.Level + 1;
        }
        else
        {
            Level = 0;
        }

        var fontSize = GetMaxItemFontSize();
        var paddingLeft = _list.Padding.Left;
        // An unset (NaN) or non-positive left padding falls back to 1.5 times the largest item
        // font size, for example 16 gives 24.
        var indentWidth = !double.IsNaN(paddingLeft) && paddingLeft > 0 ? paddingLeft : fontSize * 1.5;
        var maxMarkerWidth = 0.0;

        foreach (var child in ChildNodes)
        {
            if (child is ListItemDocumentNode listItemNode)
            {
                var markerWidth = listItemNode.MeasureMarkerWidth();
                if (markerWidth > maxMarkerWidth)
                {
                    maxMarkerWidth = markerWidth;
                }

                // Suppressed items report 0 from MeasureMarkerWidth, so this only widens the
                // indent if that method is overridden to return a width for them.
                if (listItemNode.IsMarkerSuppressed && markerWidth > indentWidth)
                {
                    indentWidth = markerWidth;
                }
            }
        }

        // Worked example with font size 16, indent 24 and widest marker 30: spacing is 4 and the
        // required offset is 34. The offset is raised from 24 to 34, and the indent follows to 34
        // so that the marker always fits inside it.
        var markerOffset = !double.IsNaN(_list.MarkerOffset) ? _list.MarkerOffset : indentWidth;
        var markerSpacing = fontSize * MarkerSpacingRatio;
        var requiredOffset = maxMarkerWidth + markerSpacing;

        if (requiredOffset > markerOffset)
        {
            markerOffset = requiredOffset;
        }

        if (markerOffset > indentWidth)
        {
            indentWidth = markerOffset;
        }

        IndentWidth = indentWidth;
        MarkerOffset = markerOffset;
        MarkerSpacing = markerSpacing;
        // An explicitly set MarkerAlignment wins. Otherwise number styles right-align, so numbers
        // of different widths line up, and every other style left-aligns.
        MarkerAlignment = _list.IsSet(List.MarkerAlignmentProperty)
            ? _list.MarkerAlignment
            : MarkerTextSource.IsNumberStyle(_list.MarkerStyle) ? TextAlignment.Right : TextAlignment.Left;

        return base.MeasureContent(availableSize);
    }

    private double GetMaxItemFontSize()
    {
        // NaN marks "no item seen yet", so the first item's size is taken even if it is smaller
        // than any other value.
        var maxFontSize = double.NaN;

        foreach (var child in ChildNodes)
        {
            if (child is ListItemDocumentNode listItemNode)
            {
                var fontSize = listItemNode.GetFontSize();
                if (double.IsNaN(maxFontSize) || fontSize > maxFontSize)
                {
                    maxFontSize = fontSize;
                }
            }
        }

        if (!double.IsNaN(maxFontSize))
        {
            return maxFontSize;
        }

        // A list with no item nodes uses its own font size.
        return _list.FontSize;
    }

    protected override IEnumerable<RichTextElement> GetEnumerable()
    {
        return _list.ListItems;
    }
}
