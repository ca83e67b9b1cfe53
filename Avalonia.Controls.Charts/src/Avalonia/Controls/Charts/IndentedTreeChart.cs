/*
 * Draws a hierarchy as an indented outline, one row per node from top to bottom, each with
 * connector lines, an icon and a label. Every render turns ItemsSource into a new tree of label,
 * value and child nodes. It reads each item through getters built from LabelPath, ValuePath and
 * ChildrenPath and cached per item type. Rendering is a depth-first recursion that shares one row
 * counter across all levels and stops once a row would cross the bottom edge. Collection-change
 * handlers move with ItemsSource and with the base class's live-subscription hooks, so edits to
 * the source replay the animation and redraw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Avalonia;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

public class IndentedTreeChart : ChartBase
{
    /// <summary>
    /// Snapshot node built again on every render; Children starts as an empty list, so it is never
    /// null for nodes made here.
    /// </summary>
    private class TreeNode
    {
        public string? Label { get; set; }
        public double Value { get; set; }
        public List<TreeNode> Children { get; set; } = new List<TreeNode>();
    }

    public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
        AvaloniaProperty.Register<IndentedTreeChart, IEnumerable?>(nameof(ItemsSource));

    public static readonly StyledProperty<string> ValuePathProperty =
        AvaloniaProperty.Register<IndentedTreeChart, string>(nameof(ValuePath));

    public static readonly StyledProperty<string> LabelPathProperty =
        AvaloniaProperty.Register<IndentedTreeChart, string>(nameof(LabelPath));

    public static readonly StyledProperty<string> ChildrenPathProperty =
        AvaloniaProperty.Register<IndentedTreeChart, string>(nameof(ChildrenPath));

    /// <summary>
    /// Width of one depth level, and also the width of the column an icon is centred in.
    /// </summary>
    public static readonly StyledProperty<double> IndentSizeProperty =
        AvaloniaProperty.Register<IndentedTreeChart, double>(nameof(IndentSize), 20.0);

    public static readonly StyledProperty<double> RowHeightProperty =
        AvaloniaProperty.Register<IndentedTreeChart, double>(nameof(RowHeight), 24.0);

    public static readonly StyledProperty<bool> ShowLinesProperty =
        AvaloniaProperty.Register<IndentedTreeChart, bool>(nameof(ShowLines), true);

    public static readonly StyledProperty<bool> ShowIconsProperty =
        AvaloniaProperty.Register<IndentedTreeChart, bool>(nameof(ShowIcons), true);


    static IndentedTreeChart()
    {
        // A change to any of these properties triggers a re-render, which rebuilds the tree from
        // scratch.
        AffectsRender<IndentedTreeChart>(
            ItemsSourceProperty,
            ValuePathProperty,
            LabelPathProperty,
            ChildrenPathProperty,
            IndentSizeProperty,
            RowHeightProperty,
            ShowLinesProperty,
            ShowIconsProperty);

        ItemsSourceProperty.Changed.AddClassHandler<IndentedTreeChart>((x, e) => { x.HandleItemsSourceChanged(e); });
        // Cached getters were built for the old path, so the cache is cleared and the next render
        // rebuilds them.
        ValuePathProperty.Changed.AddClassHandler<IndentedTreeChart>((x, _) => { x.ClearMemberAccessorCache(); });
        LabelPathProperty.Changed.AddClassHandler<IndentedTreeChart>((x, _) => { x.ClearMemberAccessorCache(); });
        ChildrenPathProperty.Changed.AddClassHandler<IndentedTreeChart>((x, _) => { x.ClearMemberAccessorCache(); });
    }

    /// <summary>
    /// Without animation no replay happens, so the handlers below can call this without checking
    /// the flag themselves.
    /// </summary>
    public override void ReplayAnimation()
    {
        if (IsAnimationEnabled)
        {
            base.ReplayAnimation();
        }
    }

    public IEnumerable? ItemsSource
    {
        get => GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public string ValuePath
    {
        get => GetValue(ValuePathProperty);
        set => SetValue(ValuePathProperty, value);
    }

    public string LabelPath
    {
        get => GetValue(LabelPathProperty);
        set => SetValue(LabelPathProperty, value);
    }

    public string ChildrenPath
    {
        get => GetValue(ChildrenPathProperty);
        set => SetValue(ChildrenPathProperty, value);
    }

    public double IndentSize
    {
        get => GetValue(IndentSizeProperty);
        set => SetValue(IndentSizeProperty, value);
    }

    public double RowHeight
    {
        get => GetValue(RowHeightProperty);
        set => SetValue(RowHeightProperty, value);
    }

    public bool ShowLines
    {
        get => GetValue(ShowLinesProperty);
        set => SetValue(ShowLinesProperty, value);
    }

    public bool ShowIcons
    {
        get => GetValue(ShowIconsProperty);
        set => SetValue(ShowIconsProperty, value);
    }

    protected override global::Avalonia.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
    {
        return new IndentedTreeChartAutomationPeer(this);
    }

    #region Memory Leak Prevention

    private void HandleItemsSourceChanged(AvaloniaPropertyChangedEventArgs args)
    {
        // Moves the handler from the old collection to the new one, so an abandoned collection no
        // longer holds a handler pointing at this chart.
        UpdateCollectionChangedSubscription(args.OldValue, args.NewValue, HandleItemsSourceCollectionChanged);
        ReplayAnimation();
    }

    private void HandleItemsSourceCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        ReplayAnimation();
        InvalidateVisual();
    }

    protected override void OnLiveCollectionSubscriptionsAttached()
    {
        base.OnLiveCollectionSubscriptionsAttached();
        // Null is passed as the old value because nothing is subscribed while detached.
        UpdateCollectionChangedSubscription(null, ItemsSource, HandleItemsSourceCollectionChanged);
        ReplayAnimation();
        InvalidateVisual();
    }

    protected override void OnLiveCollectionSubscriptionsDetached()
    {
        UpdateCollectionChangedSubscription(ItemsSource, null, HandleItemsSourceCollectionChanged);
        base.OnLiveCollectionSubscriptionsDetached();
    }

    public override void Render(DrawingContext context)
    {
        base.Render(context);

        var bounds = new Rect(Bounds.Size);
        // A zero-size layout draws nothing, not even the title.
        if (bounds.Width <= 0 || bounds.Height <= 0)
        {
            return;
        }

        // Draw title
        if (!string.IsNullOrEmpty(Title))
        {
            DrawTitle(context, bounds);
        }

        // The title is still drawn when there is no data.
        if (ItemsSource == null)
        {
            return;
        }

        double titleHeight = MeasureTitleHeight();
        // For a 400×300 control with a 30-pixel title, this gives Rect(10, 30, 380, 260): 10
        // pixels of margin left, right and bottom.
        var chartBounds = new Rect(10, titleHeight, bounds.Width - 20, bounds.Height - titleHeight - 10);

        // Build tree structure
        var rootNodes = BuildTree();

        if (rootNodes.Count == 0) return;

        int rowCount = 0;
        var pen = PenCache.GetPen(Avalonia.Media.Brushes.Gray, 1, null, PenLineCap.Flat, PenLineJoin.Miter);

        // We use a HashSet<int> to track which ancestor levels still have siblings below.
        var activeIndentLevels = new HashSet<int>();

        // rowCount is passed by reference so rows are numbered across all depths, not per level.
        RenderNodes(context, rootNodes, chartBounds, 0, ref rowCount, pen, activeIndentLevels, false);
    }

    /// <summary>
    /// Draws each node's row and then its subtree, so the output is in pre-order.
    /// activeIndentLevels holds the ancestor columns whose vertical line must continue through this
    /// row.
    /// </summary>
    private void RenderNodes(DrawingContext context, List<TreeNode> nodes, Rect bounds, int depth, ref int rowCount, Avalonia.Media.Pen pen, HashSet<int> activeIndentLevels, bool parentIsLast)
    {
        for (int i = 0; i < nodes.Count; i++)
        {
            var node = nodes[i];
            bool isLast = (i == nodes.Count - 1);
            
            // Y position
            double y = bounds.Top + rowCount * RowHeight;
            double x = bounds.Left + depth * IndentSize;

            // This exits only the current level, but each caller's next sibling computes the same
            // y and returns too, so painting ends.
            if (y + RowHeight > bounds.Bottom)
            {
                // Out of bounds, stop rendering
                return;
            }

            // Vertical Lines (Connectors)
            if (ShowLines && depth > 0)
            {
                // Centre of the parent's indent column. With Left 10, IndentSize 20 and depth 2,
                // lineX = 10 + 20 + 10 = 40 and x = 50.
                double lineX = bounds.Left + (depth - 1) * IndentSize + IndentSize / 2;
                
                // For a first child, the vertical segment starts half a row above the row top,
                // which is the parent row's centre, so it joins the parent.
                double yCenter = y + RowHeight / 2;
                
                // Draw vertical segment and horizontal connector
                context.DrawLine(pen, new Point(lineX, i == 0 ? y - RowHeight/2 : y), new Point(lineX, yCenter)); // Vertical up/down
                context.DrawLine(pen, new Point(lineX, yCenter), new Point(x, yCenter)); // Horizontal to node

                // If there are siblings below, keep this level's vertical line active
                if (!isLast)
                {
                    // All siblings in this loop share this set, so adding or removing here changes
                    // which lines later siblings draw.
                    activeIndentLevels.Add(depth - 1);
                }
                else
                {
                    activeIndentLevels.Remove(depth - 1);
                }
                
                // Draw "continuation" vertical lines for ancestors
                foreach (int level in activeIndentLevels)
                {
                    // Each continuation line spans the full row height in that ancestor's column.
                    double ancestorX = bounds.Left + level * IndentSize + IndentSize / 2;
                    context.DrawLine(pen, new Point(ancestorX, y), new Point(ancestorX, y + RowHeight));
                }
            }

            // Icon (Expander or bullet)
            double iconSize = 12.0;
            // Decides both the icon shape and whether the recursion below runs.
            bool hasChildren = node.Children.Count > 0;
            
            if (ShowIcons)
            {
                if (IsAnimationEnabled)
                {
                    var p = EasedProgress;
                    // Only the icon and text shift; the lines above already used the full x. With
                    // p = 0.5, depth 2 and IndentSize 20, x = Left + 20 instead of Left + 40.
                    x = bounds.Left + depth * IndentSize * p;
                }

                // Centres the 12-pixel icon in an IndentSize-wide column; with IndentSize 20,
                // iconX = x + 4.
                double iconX = x + ( IndentSize - iconSize ) / 2;
                double iconY = y + ( RowHeight - iconSize ) / 2;
                
                // Colour follows depth, so every node on one level shares a brush.
                var brush = GetSeriesBrush(depth);

                // A node has no collapsed state, so a parent always shows the minus box and its
                // children are always drawn.
                if (hasChildren)
                {
                    // Draw expanded box (Win style -)
                     context.DrawRectangle(null, PenCache.GetPen(brush, 1.0, null, PenLineCap.Flat, PenLineJoin.Miter), new Rect(iconX, iconY, iconSize, iconSize));
                     context.DrawLine(PenCache.GetPen(brush, 1.0, null, PenLineCap.Flat, PenLineJoin.Miter), new Point(iconX + 3, iconY + iconSize/2), new Point(iconX + iconSize - 3, iconY + iconSize/2));
                }
                else
                {
                    // Leaves get a filled dot of radius 4 (iconSize / 3).
                    context.DrawEllipse(brush, null, new Point(iconX + iconSize/2, iconY + iconSize/2), iconSize/3, iconSize/3);
                }
            }

            // Text
            double textX = x + (ShowIcons ? iconSize + 8 : 0);
            var textTypeface = CachedTypeface;
            string labelText = node.Label ?? string.Empty;
            // Zero or negative values leave the label bare. 1234.6 adds " (1,235)" under an
            // English culture, because N0 rounds and groups digits.
            if (node.Value > 0)
            {
                labelText += $" ({node.Value:N0})";
            }

            var formattedText = FormattedTextCache.GetFormattedText(
                labelText,
                12,
                GetEffectiveLabelForeground(),
                textTypeface);

            // Centres the text vertically in the row using its measured height.
            context.DrawText(formattedText, new Point(textX, y + ( RowHeight - formattedText.Height ) / 2));

            // Counted after the row is drawn, so the first child lands on the next row.
            rowCount++;

            // Render children
            if (hasChildren)
            {
                // Copy set so sibling branches are not affected
                var childActiveLevels = new HashSet<int>(activeIndentLevels);
                // While this node has later siblings, its own column stays active for its
                // descendants, so the line runs past them. The last child adds nothing, so its
                // column ends.
                if (!isLast)
                {
                     childActiveLevels.Add(depth);
                }

                RenderNodes(context, node.Children, bounds, depth + 1, ref rowCount, pen, childActiveLevels, isLast);
            }
        }
    }

    /// <summary>
    /// Bold 14-point title, centred horizontally, 3 pixels from the top.
    /// </summary>
    protected override void DrawTitle(DrawingContext context, Rect bounds)
    {
        var titleText = FormattedTextCache.GetFormattedText(
            Title,
            14,
            GetEffectiveLabelForeground(),
            CachedBoldTypeface);

        context.DrawText(titleText, new Point
            ((bounds.Width - titleText.Width) / 2, 3));
    }

    private List<TreeNode> BuildTree()
    {
        var roots = new List<TreeNode>();
        if (ItemsSource == null) return roots;

        // Each top-level item becomes a root and starts a fresh cycle-tracking path.
        foreach (var item in ItemsSource)
        {
            var node = CreateTreeNode(item);
            // A null result means the item was null or closed a cycle, and it is dropped.
            if (node != null) roots.Add(node);
        }
        return roots;
    }

    /// <summary>
    /// Keyed by the item's runtime type, so mixed item types each get their own getters built for
    /// the current paths.
    /// </summary>
    private readonly Dictionary<Type, (Func<object, string?> LabelAccessor, Func<object, double>? ValueAccessor, Func<object, IEnumerable?>? ChildrenAccessor)> _memberAccessorCache = new();

    private void ClearMemberAccessorCache() => _memberAccessorCache.Clear();

    private TreeNode? CreateTreeNode(object? item)
    {
        // Reference equality is used so that an Equals override can neither merge distinct items
        // nor hide a cycle.
        return CreateTreeNode(item, new HashSet<object>(ReferenceEqualityComparer.Instance));
    }

    private TreeNode? CreateTreeNode(object? item, HashSet<object> path)
    {
        // A null root item is skipped, as null children are further down.
        if (item == null) return null;

        // Prevent StackOverflow on circular references
        if (!path.Add(item))
        {
            // Already visiting this object (cycle detected)
            return null;
        }

        var type = item.GetType();
        if (!_memberAccessorCache.TryGetValue(type, out var accessors))
        {
            // A null path is passed as an empty string when building getters.
            var labelAccessor = PropertyAccessor.CreateGetter<string>(type, LabelPath ?? string.Empty);
            var valueAccessor = PropertyAccessor.CreateGetter<double>(type, ValuePath ?? string.Empty);
            var childrenAccessor = PropertyAccessor.CreateGetter<IEnumerable?>(type, ChildrenPath ?? string.Empty);
            accessors = (labelAccessor, valueAccessor, childrenAccessor);
            _memberAccessorCache[type] = accessors;
        }

        // When no getter could be built, the label is read by path on every call.
        var label = accessors.LabelAccessor != null ? accessors.LabelAccessor(item) : PropertyAccessor.GetPropertyValue<string>(item, LabelPath);
        double val = 0;
        if (accessors.ValueAccessor != null)
        {
            // Reading the value goes through InvokeOrDefault with 0 as the fallback and a context
            // text that names the type.
            val = PropertyAccessor.InvokeOrDefault<double>(accessors.ValueAccessor, item, $"reading indented tree value from '{type.Name}'", 0d);
        }
        else
        {
            val = PropertyAccessor.GetPropertyValue<double>(item, ValuePath);
        }
        var childrenEnum = accessors.ChildrenAccessor != null ? accessors.ChildrenAccessor(item) : PropertyAccessor.GetPropertyValue<IEnumerable?>(item, ChildrenPath);

        var childrenList = new List<TreeNode>();
        if (childrenEnum != null)
        {
            foreach (var child in childrenEnum)
            {
                // Null children are skipped before recursion, so they never reach the cycle check.
                if (child == null) continue;

                // Check for circular reference before recursing
                var childNode = CreateTreeNode(child, path);
                if (childNode != null)
                {
                    childrenList.Add(childNode);
                }
            }
        }

        // Remove after processing children so siblings can share the same reference
        path.Remove(item);
        // A node whose value could not be read keeps 0, and so shows no number.
        return new TreeNode
        {
            Label = label,
            Value = val,
            Children = childrenList
        };
    }

    #endregion
}
