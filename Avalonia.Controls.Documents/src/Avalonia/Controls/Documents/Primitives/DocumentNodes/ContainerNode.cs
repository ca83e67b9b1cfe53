/*
 * Mirrors an ordered sequence of child rich-text elements as child document nodes and routes
 * selection, caret, line and hit-test queries down to them. SyncLogicalAndVisualChildren
 * reconciles the child list with GetEnumerable by index. It reuses nodes cached per element in
 * _nodes, keeps visual children in the same order, detaches nodes whose element is gone and
 * rebuilds the previous/next sibling links. It runs whenever the text node changes and on Refresh,
 * which then refreshes every child; Detach detaches children before the container itself. Position
 * queries return the first child that answers. A childless container can opt into a zero-width
 * caret line at its own offset through EmitsSyntheticLineWhenChildless.
 */
using System.Collections.Generic;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;

namespace Avalonia.Controls.Documents.Primitives.DocumentNodes;

public abstract class ContainerNode : DocumentNode
{
    /// <summary>
    /// Cache of nodes keyed by element, so an element that moves to another index keeps its node;
    /// an entry is dropped only when a sync finds its node absent from _childNodes.
    /// </summary>
    private readonly Dictionary<RichTextElement, DocumentNode> _nodes = new();
    /// <summary>
    /// Children in the order GetEnumerable yields them; after a sync each child's NodeIndex equals
    /// its index here.
    /// </summary>
    private readonly List<DocumentNode> _childNodes = new();

    protected internal ContainerNode(RichTextElement element) : base(element)
    {
    }

    private protected ContainerNode()
    {
    }

    /// <summary>
    /// Walked once per sync; its order decides child order, visual order and sibling links.
    /// </summary>
    protected abstract IEnumerable<RichTextElement> GetEnumerable();

    public IReadOnlyList<DocumentNode> ChildNodes => _childNodes;

    /// <summary>
    /// Returns the cached node or creates one as a logical child, but does not add it to
    /// ChildNodes; the next sync detaches it unless GetEnumerable also yields its element.
    /// </summary>
    internal DocumentNode GetNode(RichTextElement node) => GetOrCreateNode(node);

    public override IEnumerable<Rect> GetSelectionRects(TextRange selection)
    {
        // A null content range counts as no overlap, so the whole subtree is skipped.
        if (ContentRange?.Overlaps(selection) != true)
        {
            yield break;
        }

        foreach (var child in ChildNodes)
        {
            foreach (var rect in child.GetSelectionRects(selection))
            {
                yield return rect;
            }
        }
    }

    public override IEnumerable<string> GetSelectionText(TextRange selection)
    {
        if (ContentRange?.Overlaps(selection) != true)
        {
            yield break;
        }

        foreach (var child in ChildNodes)
        {
            foreach (var text in child.GetSelectionText(selection))
            {
                yield return text;
            }
        }
    }
    
    /// <summary>
    /// Children ending before the position are skipped, and the first child rect found is
    /// translated into this container's coordinates. For example, if child A ends at offset 10 and
    /// B starts there, a position at 10 whose node lies inside B skips A and resolves in B. The
    /// last child at a boundary is always accepted.
    /// </summary>
    public override Rect? GetRectFromTextPointer(TextPointer position, LogicalDirection direction)
    {
        if (ContentEnd == null)
            return null;

        foreach (var child in ChildNodes)
        {
            if (child.ContentEnd == null)
            {
                continue;
            }

            var childEndOffset = child.ContentEnd.Offset;
            if (childEndOffset < position.Offset)
            {
                continue;
            }
            
            // At a boundary shared with a following sibling, only accept the child whose
            // text node is the position's node or one of its ancestors.
            if (childEndOffset == position.Offset)
            {
                if (child.NextSiblingNode is not null
                    && !IsAncestorOrSelf(position.Node, child.TextNodeReference))
                {
                    continue;
                }
            }

            var rect = child.GetRectFromTextPointer(position, direction);
            if (rect.HasValue)
            {
                // Child rects are local to the child; a child at (0, 40) returning (5, 0, 0, 16)
                // yields (5, 40, 0, 16) here.
                return rect.Value.Translate(new Vector(child.Bounds.X, child.Bounds.Y));
            }
        }

        // Childless-container fallback: a zero-width caret rect at our own position.
        if (ChildNodes.Count == 0 && EmitsSyntheticLineWhenChildless && ContentContainsPosition(position))
        {
            return base.GetRectFromTextPointer(position, direction);
        }

        return null;
    }

    /// <summary>
    /// Child ranges are inclusive at both ends, so a position on a shared boundary matches two
    /// children. A backward position takes the earlier child, and a forward one takes the child
    /// that owns the position's node. Only valid lines are returned.
    /// </summary>
    public override TextLineInfo? GetLineFromPosition(TextPointer position)
    {
        foreach (var child in ChildNodes)
        {
            var childContentRange = child.ContentRange;
            if (childContentRange == null)
                continue;

            var positionOffset = position.Offset;
            if (positionOffset < childContentRange.Start.Offset || positionOffset > childContentRange.End.Offset)
                continue;

            // Mirrors GetRectFromTextPointer: a forward position at a boundary shared with
            // a following sibling only resolves to the child that owns the position's node.
            if (positionOffset == childContentRange.End.Offset
                && position.LogicalDirection == LogicalDirection.Forward
                && child.NextSiblingNode is not null
                && !IsAncestorOrSelf(position.Node, child.TextNodeReference))
            {
                continue;
            }

            var childLine = child.GetLineFromPosition(position);
            if (childLine.HasValue && childLine.Value.IsValid)
                return childLine.Value;
        }

        // Childless-container fallback: synthesise a zero-width line for the empty node
        // itself when the queried position lies inside that node's own content range.
        if (ChildNodes.Count == 0 && EmitsSyntheticLineWhenChildless && TextNodeReference is not null && ContentContainsPosition(position))
            return SynthesizeEmptyLineInfo();

        return null;
    }
    
    /// <summary>
    /// With children, lines are their lines concatenated in child order. A childless container
    /// yields at most one synthetic line, and only when it opts in and has a text node.
    /// </summary>
    public override IEnumerable<TextLineInfo> GetLines()
    {
        if (ChildNodes.Count == 0)
        {
            if (EmitsSyntheticLineWhenChildless && TextNodeReference is not null)
            {
                var synthetic = SynthesizeEmptyLineInfo();
                if (synthetic.HasValue)
                {
                    yield return synthetic.Value;
                }
            }

            yield break;
        }

        foreach (var child in ChildNodes)
        {
            foreach (var line in child.GetLines())
            {
                yield return line;
            }
        }
    }

    /// <summary>
    /// Derived containers return true to stay reachable by the caret while they hold no children.
    /// </summary>
    protected virtual bool EmitsSyntheticLineWhenChildless => false;

    internal virtual bool IsLayoutTransparent => false;
    
    /// <summary>
    /// Both line ends sit at the text node's absolute offset. The rect has zero width at the
    /// content origin, and its height is DesiredSize.Height minus the vertical border and padding,
    /// floored at 0. For example, height 30 with top 4 and bottom 6 gives 20 and a baseline of 16.
    /// </summary>
    private TextLineInfo? SynthesizeEmptyLineInfo()
    {
        if (TextNodeReference is null)
        {
            return null;
        }

        var offset = TextNodeReference.AbsoluteOffset;
        var start = new StaticTextPointer(offset, LogicalDirection.Forward);
        var end = new StaticTextPointer(offset, LogicalDirection.Forward);

        var pad = ThicknessExtensions.Sum(new[] { LayoutBorderThickness, Padding });
        var desired = DesiredSize;
        var height = System.Math.Max(0d, desired.Height - pad.Top - pad.Bottom);
        var rect = new Rect(pad.Left, pad.Top, 0, height);

        var visibleRect = ToViewportSpace(rect);

        return new TextLineInfo(start, end, visibleRect, height * 0.8, true, this);
    }

    /// <summary>
    /// Returns the rect unchanged, in local coordinates, when there is no visual TextView or no
    /// transform to it.
    /// </summary>
    private Rect ToViewportSpace(Rect rect)
    {
        if (TextView is not Visual viewport)
        {
            return rect;
        }

        var anchor = this.TransformToVisual(viewport);
        if (!anchor.HasValue)
        {
            return rect;
        }

        return rect.TransformToAABB(anchor.Value);
    }

    /// <summary>
    /// Base handling resets the layout owner and rendering properties; the resync then rebinds
    /// children to the new text node's elements.
    /// </summary>
    protected override void OnTextNodeChanged()
    {
        base.OnTextNodeChanged();

        SyncLogicalAndVisualChildren();
    }

    /// <summary>
    /// p is in this node's local space, which is the space of the children's Bounds that
    /// HitTestPoint tests. A childless node returns its content start; with children and no hit,
    /// the result is null.
    /// </summary>
    internal override TextPointer? HitTestOffset(Point p)
    {
        if (ChildNodes.Count == 0)
        {
            return ContentStart;
        }

        foreach (var child in ChildNodes)
        {
            var hit = child.HitTestPoint(p);
            if (hit != null)
            {
                return hit;
            }
        }

        return null;
    }

    /// <summary>
    /// Syncing before the loop means newly created children are refreshed too.
    /// </summary>
    internal override void Refresh()
    {
        base.Refresh();
        SyncLogicalAndVisualChildren();

        foreach (var child in _childNodes)
        {
            child.Refresh();
        }
    }

    internal override void Detach()
    {
        foreach (var child in _childNodes)
        {
            child.Detach();
        }

        base.Detach();
    }

    /// <summary>
    /// Reconciles by index. A slot gets a fresh or cached node when it is new or its element
    /// changed, and keeps its node when the element is the same. measure is invalidated only when
    /// the list actually changed.
    /// </summary>
    protected void SyncLogicalAndVisualChildren()
    {
        var i = 0;
        var raiseMeasureInvalidated = false;

        foreach (var node in GetEnumerable())
        {
            DocumentNode child;
            if (_childNodes.Count <= i)
            {
                child = GetOrCreateNode(node);
                _childNodes.Add(child);

                raiseMeasureInvalidated = true;
            }
            else if (_childNodes[i].Element != node)
            {
                child = GetOrCreateNode(node);
                _childNodes[i] = child;

                raiseMeasureInvalidated = true;
            }
            else
            {
                child = _childNodes[i];
            }

            // A visual can have only one parent, so a child already attached anywhere, including
            // elsewhere in this list, is removed before being inserted at i. This keeps visual
            // order equal to child order.
            if (VisualChildren != null)
            {
                if (child.GetVisualParent() != null)
                {
                    VisualChildren.Remove(child);
                }
                VisualChildren.Insert(i, child);
            }

            child.NodeIndex = i;
            child.TextView = TextView;
            
            IDocumentAttachment attachment = node;
            // The node's text node is only set when the element provides a caret; otherwise the
            // previous reference is kept.
            if (attachment != null && attachment.Caret != null)
            {
                child.TextNodeReference = attachment.Caret;
            }
            
            i++;
        }

        // Fewer elements than before also changes layout, even though no slot was replaced.
        if (_childNodes.Count != i)
        {
            raiseMeasureInvalidated = true;
        }

        if (VisualChildren != null)
        {
            while (VisualChildren.Count > i)
            {
                VisualChildren.RemoveAt(VisualChildren.Count - 1);
            }
        }

        if (_childNodes.Count > i)
        {
            _childNodes.RemoveRange(i, _childNodes.Count - i);
        }

        // Stale keys are collected first because the dictionary cannot be modified while it is
        // being enumerated.
        List<RichTextElement>? toRemove = null;
        foreach (var (key, value) in _nodes)
        {
            if (!ContainsRef(_childNodes, value))
            {
                (toRemove ??= new List<RichTextElement>()).Add(key);
            }
        }

        if (toRemove != null)
        {
            for (var index = 0; index < toRemove.Count; index++)
            {
                var e = toRemove[index];
                var node = _nodes[e];

                _nodes.Remove(e);

                LogicalChildren.Remove(node);

                // Evicted nodes are detached so a later measure returns zero, and they are cut off
                // from the text view.
                node.Detach();
                node.TextView = null;
            }
        }

        if (raiseMeasureInvalidated)
        {
            InvalidateMeasure();
        }

        // The first node's previous link becomes null on the first pass. The last node's next link
        // is cleared explicitly because it may still hold a link from an earlier order.
        DocumentNode? previousNode = null;
        foreach (var node in ChildNodes)
        {
            node.PreviousSiblingNode = previousNode;
            if (previousNode != null)
            {
                previousNode.NextSiblingNode = node;
            }
            previousNode = node;
        }
        if (ChildNodes.Count > 0)
        {
            ChildNodes[^1].NextSiblingNode = null;
        }
    }

    /// <summary>
    /// Compares by reference so any Equals override on nodes cannot keep an evicted node alive.
    /// </summary>
    private static bool ContainsRef(List<DocumentNode> list, DocumentNode value)
    {
        for (var i = 0; i < list.Count; i++)
        {
            if (ReferenceEquals(list[i], value))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Caches on creation, so repeated lookups for one element return the same node and add only
    /// one logical child.
    /// </summary>
    private DocumentNode GetOrCreateNode(RichTextElement element)
    {
        if (_nodes.TryGetValue(element, out var node))
        {
            return node;
        }

        var child = CreateFromElement(element);

        _nodes[element] = child;

        return child;
    }
}
