/*
 * Wraps a TableCell, taking its child blocks from the cell's Blocks and stacking them vertically
 * through the base layout. Measuring widens the result to a finite available width and takes a
 * finite available height whole. Arranging shifts the stacked content down for Center or Bottom
 * vertical alignment. Render draws nothing.
 */
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Layout;
using Avalonia.Media;

// Lays children out vertically (StackLayoutNode) and synthesizes an empty line when
// contentless.
internal class TableCellNode : StackLayoutNode
{
    private readonly Avalonia.Controls.Documents.TableCell _source;

    public Avalonia.Controls.Documents.TableCell Cell => _source;

    public TableCellNode(Avalonia.Controls.Documents.TableCell source)
        : base(source)
    {
        _source = source;
    }

    public override void Render(DrawingContext context)
    {
    }

    protected override void ArrangeContent(Rect contentRect)
    {
        var verticalAlignment = _source.VerticalAlignment;

        // Only Center and Bottom move the content; every other alignment uses the base top-down
        // stacking unchanged.
        if (verticalAlignment != VerticalAlignment.Center && verticalAlignment != VerticalAlignment.Bottom)
        {
            base.ArrangeContent(contentRect);
            return;
        }

        var childrenHeight = 0d;

        var children = ChildNodes;

        for (var index = 0; index < children.Count; index++)
        {
            childrenHeight += children[index].DesiredSize.Height;
        }

        var remainingVertical = contentRect.Height - childrenHeight;

        // When the children fill or overflow the rect, there is no spare space to distribute.
        if (remainingVertical <= 0)
        {
            base.ArrangeContent(contentRect);
            return;
        }

        // For example, a rect 100 high with children totalling 40 leaves 60, giving an offset of
        // 30 for Center or 60 for Bottom; the rect height shrinks by the same amount.
        var alignmentFactor = verticalAlignment == VerticalAlignment.Center ? 0.5 : 1.0;
        var yOffset = remainingVertical * alignmentFactor;

        base.ArrangeContent(new Rect(
            contentRect.X,
            contentRect.Y + yOffset,
            contentRect.Width,
            contentRect.Height - yOffset));
    }

    protected override Size MeasureContent(Size availableSize)
    {
        var baseSize = base.MeasureContent(availableSize);

        var width = double.IsInfinity(availableSize.Width)
            ? baseSize.Width
            : System.Math.Max(baseSize.Width, availableSize.Width);

        // A finite available height is reported whole, even when it exceeds the children's stacked
        // height.
        var height = availableSize.Height == double.PositiveInfinity
            ? baseSize.Height
            : availableSize.Height;

        return new Size(width, height);
    }

    protected override IEnumerable<RichTextElement> GetEnumerable() => _source.Blocks;

    protected override bool EmitsSyntheticLineWhenChildless => true;
}
