/*
 * Lays out a block container's single child control as this node's only visual child. The child is
 * attached during measure rather than at construction, swapped out when the container's child
 * changes, and removed again on Detach; the node has no rich-text children of its own.
 */
using System;
using Avalonia;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;

/// <summary>
/// Document node that hosts a <see cref="BlockUIContainer"/>'s child control.
/// </summary>
internal class BlockUIContainerNode : ContainerNode
{
    private readonly BlockUIContainer _blockUIContainer;

    public BlockUIContainerNode(BlockUIContainer blockUIContainer)
        : base(blockUIContainer)
    {
        _blockUIContainer = blockUIContainer;
    }

    public BlockUIContainer Container => _blockUIContainer;

    protected override void ArrangeContent(Rect rect)
    {
        // Gives the child the full content rectangle.
        Container.Child?.Arrange(rect);
    }

    protected override System.Collections.Generic.IEnumerable<RichTextElement> GetEnumerable()
    {
        return Array.Empty<RichTextElement>();
    }

    protected override Size MeasureContent(Size availableSize)
    {
        // The child may have been replaced; drop the stale visual.
        if (VisualChildren.Count > 0 && ReferenceEquals(VisualChildren[0], Container.Child) == false)
            VisualChildren.Clear();

        if (Container.Child is null)
            return default;

        if (VisualChildren.Count == 0)
        {
            // When the child cannot be hosted it stays unattached and the node measures as empty.
            if (CanHostEmbeddedControl(Container.Child) == false)
                return default;

            VisualChildren.Add(Container.Child);
        }

        Container.Child.Measure(availableSize);

        // The node's content size is exactly the child's desired size.
        return Container.Child.DesiredSize;
    }

    internal override void Detach()
    {
        // Releases the child from this node's visual tree before the base detach runs.
        if (Container.Child is { } child)
            VisualChildren.Remove(child);

        base.Detach();
    }
}
