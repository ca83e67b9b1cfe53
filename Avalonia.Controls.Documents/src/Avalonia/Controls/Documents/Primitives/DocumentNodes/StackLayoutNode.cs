using System;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.TextFormatting;
using Avalonia.Utilities;
using LogicalDirection = Avalonia.Controls.Documents.TextModel.LogicalDirection;

namespace Avalonia.Controls.Documents.Primitives.DocumentNodes;

/// <summary>
/// Stacks child nodes vertically. Measure and arrange both add ParagraphSpacing(index) for each
/// child, so the two passes must stay in step.
/// </summary>
public abstract class StackLayoutNode : ContainerNode
{
    // Height used to give childless instances a non-zero logical height (e.g. an empty
    // Section whose content is only a synthesized line box). Updated on each childless measure.
    private double _syntheticLineHeight;

    public StackLayoutNode(RichTextElement element)
        : base(element)
    {
    }

    private protected StackLayoutNode()
        : base()
    {
    }

    internal override TextPointer HitTestOffset(Point point)
    {
        // The binary search below assumes the children are in Y order and do not overlap, which
        // the arrange loop ensures.
        var children = ChildNodes;

        if (children.Count == 0)
        {
            return ContentStart;
        }

        int? containingIndex = null;
        int low = 0;
        int high = children.Count - 1;

        // First, binary search the vertical offset to find the containing child node.
        while (low <= high)
        {
            int mid = low + (high - low) / 2;
            var bounds = ((Visual)children[mid]).Bounds;

            if (point.Y < bounds.Top)
            {
                high = mid - 1;
                continue;
            }

            if (point.Y > bounds.Bottom)
            {
                low = mid + 1;
                continue;
            }

            containingIndex = mid;
            break;
        }

        // If we found a containing child node, check its geometry directly.
        if (containingIndex is { } containing)
        {
            var pointer = children[containing].HitTestPoint(point);

            if (pointer is not null)
            {
                return pointer;
            }
        }

        // No direct result: the point falls either in the vertical gap between two child
        // nodes (or just outside the edges) or within a child's bounds but horizontally
        // outside its range. Route the point to the nearer of low/high by vertical distance
        // to either child's extent, then clamp its Y into that child's bounds so the child's
        // own hit test resolves the X.
        int anchor = containingIndex ?? low;
        int bestIndex;

        // When no child contains Y, low ends at the first child whose top is below the point. Zero
        // means the point is above all children, and Count means it is below all of them.
        if (anchor <= 0)
        {
            bestIndex = 0;
        }
        else if (anchor >= children.Count)
        {
            bestIndex = children.Count - 1;
        }
        else
        {
            var prevBounds = ((Visual)children[anchor - 1]).Bounds;
            var nextBounds = ((Visual)children[anchor]).Bounds;
            // The point lies in the gap between the previous and next child. A tie goes to the
            // previous child.
            bestIndex = point.Y - prevBounds.Bottom <= nextBounds.Top - point.Y
                ? anchor - 1
                : anchor;
        }

        var targetChild = children[bestIndex];
        var childBounds = ((Visual)targetChild).Bounds;
        // The Y is clamped into the child so its own hit test only has to resolve X.
        var clampedY = Math.Max(childBounds.Top, Math.Min(point.Y, childBounds.Bottom));

        var hit = targetChild.HitTestPoint(new Point(point.X, clampedY));
        if (hit is not null)
        {
            return hit;
        }

        // Last resort: collapse to the child's start or end, whichever half the point lies in
        // vertically.
        var fallback = point.Y <= childBounds.Top + childBounds.Height * 0.5
            ? targetChild.ContentStart
            : targetChild.ContentEnd;

        // This can still return null if the child has no content pointers.
        return fallback ?? ContentStart;
    }

    protected override Size MeasureContent(Size availableSize)
    {
        var children = ChildNodes;

        if (children.Count == 0)
        {
            // The height is cached so GetRectFromTextPointer can size the caret box later.
            _syntheticLineHeight = GetDefaultLineHeight();
            return new Size(0, _syntheticLineHeight);
        }

        var layoutOwner = LayoutOwnerProperty;
        var maxWidth = 0d;
        var totalHeight = 0d;

        for (var index = 0; index < children.Count; index++)
        {
            var child = children[index];
            // Each child gets owner properties keyed by its index. This lets the owner adjust
            // leading per position, for example for the first child.
            child.SetLayoutOwner(layoutOwner?.FindChild(index));
            child.Measure(availableSize);

            var childSize = child.DesiredSize;
            maxWidth = Math.Max(maxWidth, childSize.Width);
            // The spacing is added for every child, including index 0, matching ArrangeContent.
            totalHeight += childSize.Height + (layoutOwner?.SumAdvance(index) ?? 0);
        }

        return new Size(maxWidth, totalHeight);
    }

    public override Rect? GetRectFromTextPointer(TextPointer position, LogicalDirection direction)
    {
        if (ChildNodes.Count == 0)
        {
            if (!ContentContainsPosition(position))
            {
                return null;
            }

            var insets = ThicknessExtensions.Sum(new[] { BorderThickness, Padding });
            // If the node has not been measured yet, the height is computed directly.
            var height = _syntheticLineHeight > 0 ? _syntheticLineHeight : GetDefaultLineHeight();
            // This is a zero-width caret at the content origin, just inside the border and
            // padding.
            return new Rect(insets.Left, insets.Top, 0, height);
        }

        return base.GetRectFromTextPointer(position, direction);
    }

    private double GetDefaultLineHeight()
    {
        var fontFamily = GetValue(TextElement.FontFamilyProperty);
        var fontSize = GetValue(TextElement.FontSizeProperty);
        var typeface = new Typeface(fontFamily);
        var metrics = new TextMetrics(typeface.GlyphTypeface, fontSize);
        // Ascent is negative in these metrics, so the height adds up. For example, ascent -12,
        // descent 4 and line gap 2 give 18.
        return metrics.Descent - metrics.Ascent + metrics.LineGap;
    }

    protected override void ArrangeContent(Rect contentRect)
    {
        var layoutOwner = LayoutOwnerProperty;
        var runningOffset = contentRect.Y;

        var children = ChildNodes;

        for (var index = 0; index < children.Count; index++)
        {
            var child = children[index];

            // The spacing goes above each child, which matches how MeasureContent adds it.
            runningOffset += layoutOwner?.SumAdvance(index) ?? 0;
            var arrangeRect = new Rect(contentRect.X, runningOffset, contentRect.Width,
                child.DesiredSize.Height);

            child.Arrange(arrangeRect);
            runningOffset += child.DesiredSize.Height;
        }
    }

    internal override void ArrangeInto(
        LineArrangeContext context,
        double leadingEdgeDistance)
    {
        var children = ChildNodes;

        if (children.Count == 0)
        {
            base.ArrangeInto(context, leadingEdgeDistance);
            return;
        }

        // Accumulate the leading-edge distance down the Y axis so child nodes can locate
        // their own start regardless of their arrange offset.
        var childLeading = leadingEdgeDistance + ContentOffsetTop;

        for (var index = 0; index < children.Count; index++)
        {
            var child = children[index];

            childLeading += LayoutOwnerProperty?.SumAdvance(index) ?? 0;

            // Each DpiScope is paired with the Restore below. Without that pairing, one child's
            // scope would leak into its siblings.
            context.PushScope(index);
            child.ArrangeInto(context, childLeading);
            context.PopScope();

            childLeading += child.DesiredSize.Height;
        }
    }
}
