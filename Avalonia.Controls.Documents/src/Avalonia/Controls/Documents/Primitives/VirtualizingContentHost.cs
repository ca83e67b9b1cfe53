using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Primitives;

/// <summary>
/// Owns rendering of a <see cref="RichTextPresenter"/>'s document content.
/// </summary>
/// <remarks>
/// Layout-only node roots are parented here rather than under the presenter.
/// </remarks>
public sealed class VirtualizingContentHost : Control
{
    internal bool SuppressParentInvalidation;

    protected override Size MeasureOverride(Size availableSize)
    {
        // Without this flag the presenter's re-measure could ask the host to measure again without
        // end.
        if (!SuppressParentInvalidation)
        {
            // One layer up so the presenter re-measures on the next pass; the flag bounds the chain.
            (TemplatedParent as Control)?.InvalidateMeasure();
        }

        // An infinite available size would be an invalid desired size, so it collapses to zero.
        var w = double.IsPositiveInfinity(availableSize.Width) ? 0 : availableSize.Width;
        var h = double.IsPositiveInfinity(availableSize.Height) ? 0 : availableSize.Height;
        return new Size(w, h);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        return finalSize;
    }

    public override void Render(DrawingContext context)
    {
        // A transparent body makes the whole content box hit-testable.
        var size = Bounds.Size;
        if (size.Width > 0 && size.Height > 0)
            context.DrawRectangle(Brushes.Transparent, null, new Rect(size));
    }

    /// <summary>Adds a layout- or visual-only node root owned by this host.</summary>
    internal void AddNode(DocumentNode node)
    {
        VisualChildren.Add(node);
        LogicalChildren.Add(node);
    }

    /// <summary>Adds or moves a node root to <paramref name="index"/> among the host's content roots.</summary>
    internal void InsertNode(DocumentNode node, int index)
    {
        // Negative indexes clamp to the front and indexes past the end clamp to the end, so
        // insertion never throws on range.
        if (index < 0)
            index = 0;

        var existing = VisualChildren.IndexOf(node);
        if (existing >= 0)
        {
            if (existing != index)
            {
                // The index is clamped after removal because the count has shrunk by one.
                VisualChildren.RemoveAt(existing);

                if (index > VisualChildren.Count)
                    index = VisualChildren.Count;

                VisualChildren.Insert(index, node);
            }
        }
        else
        {
            if (index > VisualChildren.Count)
                index = VisualChildren.Count;

            VisualChildren.Insert(index, node);
        }

        // An existing logical child is left where it is even when the visual order changes.
        if (LogicalChildren.IndexOf(node) < 0)
        {
            var logicalIndex = System.Math.Min(index, LogicalChildren.Count);
            LogicalChildren.Insert(logicalIndex, node);
        }
    }

    internal void RemoveNode(DocumentNode node)
    {
        VisualChildren.Remove(node);
        LogicalChildren.Remove(node);
    }
}
