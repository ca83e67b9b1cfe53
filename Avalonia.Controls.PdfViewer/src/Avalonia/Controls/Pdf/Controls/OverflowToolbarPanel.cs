/*
 * Lays out toolbar children in a single row and works out which ones no longer fit, exposing them
 * through OverflowedChildren and the OverflowChanged event. Measure reports the summed ideal width
 * of the visible children other than the indicator. Arrange either lines all of them up for a
 * surrounding scroll viewer, or keeps pinned items, fills the remaining width with leading items
 * in order, and shows the indicator once anything spills over. Borders act as separators that are
 * trimmed at the edges and collapsed when adjacent. The overflowed list is kept between arrange
 * passes and feeds a hysteresis so that items near the boundary do not flicker.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Threading;

namespace Avalonia.Controls.Pdf.Controls;

/// <summary>
/// A toolbar panel that measures and arranges its content, and reports items that do not fit so an overflow affordance can display them.
/// </summary>
public sealed class OverflowToolbarPanel : Panel
{
    /// <summary>Identifies whether a control should be excluded from toolbar overflow.</summary>
    public static readonly AttachedProperty<bool> IsOverflowIndicatorProperty = AvaloniaProperty.RegisterAttached<OverflowToolbarPanel, Control, bool>("IsOverflowIndicator");

    /// <summary>Identifies whether a toolbar item remains visible before more flexible leading items when space is limited.</summary>
    public static readonly AttachedProperty<bool> IsPinnedProperty = AvaloniaProperty.RegisterAttached<OverflowToolbarPanel, Control, bool>("IsPinned");

    /// <summary>Identifies the horizontal spacing between toolbar items.</summary>
    public static readonly StyledProperty<double> SpacingProperty = AvaloniaProperty.Register<OverflowToolbarPanel, double>(nameof(Spacing), 4);

    /// <summary>Identifies whether to display all children and overflow through its surrounding ScrollViewer.</summary>
    public static readonly StyledProperty<bool> IsScrollModeProperty = AvaloniaProperty.Register<OverflowToolbarPanel, bool>(nameof(IsScrollMode));

    static OverflowToolbarPanel()
    {
        // Changes to spacing affect both the size constraint and final item locations.
        AffectsMeasure<OverflowToolbarPanel>(SpacingProperty);
        AffectsArrange<OverflowToolbarPanel>(SpacingProperty);

        // IsScrollMode switches both the size reported by measure and the whole arrange path.
        AffectsMeasure<OverflowToolbarPanel>(IsScrollModeProperty);
        AffectsArrange<OverflowToolbarPanel>(IsScrollModeProperty);
    }

    /// <summary>Gets the child controls currently moved to the overflow affordance.</summary>
    public IReadOnlyList<Control> OverflowedChildren => _overflowedChildren;

    /// <summary>Gets the number of visible items that use a compact toolbar button presentation.</summary>
    public int VisibleButtonCount { get; private set; }

    /// <summary>Gets or sets the horizontal spacing between toolbar items.</summary>
    public double Spacing
    {
        get => GetValue(SpacingProperty);
        set => SetValue(SpacingProperty, value);
    }

    /// <summary>Gets or sets whether to display all children and overflow through its surrounding ScrollViewer.</summary>
    public bool IsScrollMode
    {
        get => GetValue(IsScrollModeProperty);
        set => SetValue(IsScrollModeProperty, value);
    }

    public static bool GetIsOverflowIndicator(Control control) => control.GetValue(IsOverflowIndicatorProperty);

    public static void SetIsOverflowIndicator(Control control, bool value) => control.SetValue(IsOverflowIndicatorProperty, value);

    public static bool GetIsPinned(Control control) => control.GetValue(IsPinnedProperty);

    public static void SetIsPinned(Control control, bool value) => control.SetValue(IsPinnedProperty, value);

    /// <summary>Raised when the overflowed child set changes.</summary>
    public event EventHandler? OverflowChanged;

    /// <summary>
    /// Children get infinite width so that DesiredSize is their natural width. The indicator is
    /// measured but left out of the width sum. Outside scroll mode the result is clamped to a
    /// finite available width, so a parent can squeeze the panel and trigger overflow in arrange.
    /// </summary>
    protected override Size MeasureOverride(Size availableSize)
    {
        // Measure every child without width constraints so each item reports its ideal width.
        double maximumHeight = 0;
        foreach (var child in Children)
        {
            child.Measure(new Size(double.PositiveInfinity, availableSize.Height));
            maximumHeight = Math.Max(maximumHeight, child.DesiredSize.Height);
        }

        Control? overflowIndicator = OverflowIndicator();
        double itemsWidth = TotalWidth(OverflowableChildren(overflowIndicator));
        // In scroll mode the full width is requested so the surrounding ScrollViewer sees the
        // whole content extent.
        return IsScrollMode
            ? new Size(itemsWidth, maximumHeight)
            : new Size(double.IsFinite(availableSize.Width) ? Math.Min(itemsWidth, availableSize.Width) : itemsWidth, maximumHeight);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        Control? overflowIndicator = OverflowIndicator();
        var children = OverflowableChildren(overflowIndicator);
        HashSet<Control> arrangedChildren = [];

        // Every item is placed left to right with Spacing only between items, nothing overflows,
        // and the button count covers all non-Border items.
        if (IsScrollMode)
        {
            double x = 0;
            int scrollButtonCount = 0;
            foreach (var child in children)
            {
                var width = child.DesiredSize.Width;
                var left = x + (arrangedChildren.Count > 0 ? Spacing : 0);
                child.Arrange(new Rect(left, 0, width, finalSize.Height));
                arrangedChildren.Add(child);
                x = left + width;
                if (IsCompactButton(child)) scrollButtonCount++;
            }
            VisibleButtonCount = scrollButtonCount;
            ClearHiddenChildren(arrangedChildren);
            SetOverflowedChildren([]);
            return finalSize;
        }

        var indicatorWidth = overflowIndicator == null ? 0 : overflowIndicator.DesiredSize.Width;
        var leadingChildren = new List<Control>();
        var trailingChildren = new List<Control>();
        // Children arrive with pinned items already at the end, so splitting them keeps the order
        // within each group.
        foreach (var child in children)
            (GetIsPinned(child) ? trailingChildren : leadingChildren).Add(child);

        var pinnedWidth = TotalWidth(trailingChildren);
        // While items are already overflowed, the row must fit with 8 units to spare before
        // overflow is dropped. A row that currently fits only starts overflowing once it exceeds
        // the width by more than 0.5. This keeps a width near the edge from toggling between
        // passes.
        var exceedsAvailableWidth = _overflowedChildren.Count > 0
            ? TotalWidth(leadingChildren) + (leadingChildren.Count > 0 && trailingChildren.Count > 0 ? Spacing : 0) + pinnedWidth > finalSize.Width - 8
            : TotalWidth(leadingChildren) + (leadingChildren.Count > 0 && trailingChildren.Count > 0 ? Spacing : 0) + pinnedWidth > finalSize.Width + 0.5;
        // Room for the indicator plus one gap is reserved only when overflow is expected.
        var resizableWidth = (exceedsAvailableWidth ? indicatorWidth + Spacing : 0);
        // For example, take width 300, pinned 60, Spacing 4, indicator 24 and leading items 100,
        // 100 and 50. The row needs 314, which is more than 300.5, so 28 is reserved and the
        // middle gets 300-60-4-28 = 208. The first two items use 204, and the third would need
        // 258, so it overflows.
        var availableMiddleWidth = Math.Max(0, finalSize.Width - pinnedWidth - (trailingChildren.Count > 0 ? Spacing : 0) - resizableWidth);
        var overflowed = new List<Control>();
        var expandingMiddle = new List<Control>();
        double middleWidth = 0;
        var expandingMiddleStarted = true;
        var firstVisibleItemOverflowed = false;
        foreach (var child in leadingChildren)
        {
            // Once one item overflows, all later leading items follow it even if they are
            // narrower, so the visible middle is always an unbroken prefix.
            if (firstVisibleItemOverflowed)
            {
                overflowed.Add(child);
                continue;
            }

            var width = child.DesiredSize.Width;
            var nextWidth = middleWidth + (expandingMiddleStarted ? 0 : Spacing) + width;
            // An item that was overflowed on the previous pass needs 8 more units before it
            // returns, matching the hysteresis above.
            var middleLimit = availableMiddleWidth + 0.5 - (_overflowedChildren.Contains(child) ? 8 : 0);
            if (nextWidth <= middleLimit)
            {
                expandingMiddle.Add(child);
                middleWidth = nextWidth;
                expandingMiddleStarted = false;
            }
            else
            {
                firstVisibleItemOverflowed = true;
                overflowed.Add(child);
            }
        }

        // The indicator appears only when something actually overflowed, even if space was
        // reserved for it.
        var includeIndicator = overflowed.Count > 0;
        var visibleChildren = new List<Control>(expandingMiddle);
        if (includeIndicator && overflowIndicator != null)
            visibleChildren.Add(overflowIndicator);
        visibleChildren.AddRange(trailingChildren);
        // Trimming again is needed because dropping overflowed items can leave a separator at an
        // edge or next to another separator.
        TrimBorderSeparators(visibleChildren);

        // The visible run is centred. When it is wider than the panel, it starts at 0 rather than
        // at a negative offset.
        var itemsLeft = Math.Max(0, (finalSize.Width - TotalWidth(visibleChildren)) / 2);
        foreach (var child in visibleChildren)
        {
            var left = itemsLeft + (arrangedChildren.Count > 0 ? Spacing : 0);
            child.Arrange(new Rect(left, 0, child.DesiredSize.Width, finalSize.Height));
            arrangedChildren.Add(child);
            itemsLeft = left + child.DesiredSize.Width;
        }
        ClearHiddenChildren(arrangedChildren);

        // Only middle items are counted, so the indicator and pinned items are left out.
        int visibleButtonCount = 0;
        foreach (var child in expandingMiddle)
            if (IsCompactButton(child)) visibleButtonCount++;
        VisibleButtonCount = visibleButtonCount;
        SetOverflowedChildren(overflowed);
        return finalSize;
    }

    /// <summary>
    /// Any child not placed in this pass gets an empty rect at the origin, collapsing it to zero
    /// size.
    /// </summary>
    private void ClearHiddenChildren(HashSet<Control> arrangedChildren)
    {
        foreach (var child in Children)
        {
            if (!arrangedChildren.Contains(child))
                child.Arrange(default);
        }
    }

    /// <summary>
    /// Returns the first child flagged with IsOverflowIndicator. Any further flagged children are
    /// treated as ordinary items.
    /// </summary>
    private Control? OverflowIndicator()
    {
        foreach (var child in Children)
        {
            if (child is Control control && GetIsOverflowIndicator(control))
                return control;
        }

        return null;
    }

    private readonly List<Control> _overflowedChildren = [];

    private bool _notificationQueued;
    /// <summary>
    /// The lists are compared by reference and position, so the same children in a new order count
    /// as a change. An identical list is a no-op and raises no event.
    /// </summary>
    private void SetOverflowedChildren(List<Control> children)
    {
        if (_overflowedChildren.Count == children.Count)
        {
            bool unchanged = true;
            for (int i = 0; i < children.Count; i++)
            {
                if (!ReferenceEquals(_overflowedChildren[i], children[i]))
                {
                    unchanged = false;
                    break;
                }
            }
            if (unchanged) return;
        }

        _overflowedChildren.Clear();
        _overflowedChildren.AddRange(children);
        // Several changes made before the posted callback runs produce a single OverflowChanged,
        // and the handler then sees the latest list.
        if (_notificationQueued) return;

        _notificationQueued = true;
        // Posting to the UI dispatcher raises the event after the current layout call returns, not
        // from inside arrange.
        Dispatcher.UIThread.Post(() =>
        {
            _notificationQueued = false;
            OverflowChanged?.Invoke(this, EventArgs.Empty);
        });
    }

    /// <summary>
    /// Any control that is not a Border counts as a button. Borders are treated as separators here
    /// and when trimming.
    /// </summary>
    private static bool IsCompactButton(Control control) => control is not Border;

    /// <summary>
    /// Removes separators before the first button, collapses a run of adjacent separators to the
    /// last of them, and drops one left after the last button. For example, [S0, B1, S1, S2, B2,
    /// S3] becomes [B1, S2, B2]. A list with no buttons ends up empty.
    /// </summary>
    internal static void TrimBorderSeparators(List<Control> children)
    {
        Control? separator = null;
        bool hasBlockingItem = false;
        for (int i = 0; i < children.Count; i++)
        {
            var child = children[i];
            if (IsCompactButton(child))
            {
                hasBlockingItem = true;
                separator = null;
                continue;
            }

            if (!hasBlockingItem || separator != null)
            {
                // When a separator is pending, the earlier one at i - 1 is removed so the current
                // one survives. Otherwise the leading separator at i itself is removed. Then i
                // steps back to re-read the shifted index.
                children.RemoveAt(separator != null ? i - 1 : i);
                i--;
            }
            if (hasBlockingItem) separator = child;
        }

        if (separator != null) children.Remove(separator);
    }

    /// <summary>
    /// Skips the indicator and invisible children. Outside scroll mode, pinned children move to the
    /// end, and each group keeps its relative order.
    /// </summary>
    private List<Control> OverflowableChildren(Control? overflowIndicator)
    {
        List<Control> pinnedChildren = [];
        List<Control> flexibleChildren = [];

        foreach (var child in Children)
        {
            if (!ReferenceEquals(child, overflowIndicator) && child.IsVisible)
                (!IsScrollMode && GetIsPinned(child) ? pinnedChildren : flexibleChildren).Add(child);
        }

        flexibleChildren.AddRange(pinnedChildren);
        TrimBorderSeparators(flexibleChildren);
        return flexibleChildren;
    }

    /// <summary>
    /// Sums desired widths with Spacing only between items. For example, three 30-wide items at
    /// Spacing 4 give 98, and an empty list gives 0.
    /// </summary>
    private double TotalWidth(List<Control> children)
    {
        double width = 0;
        for (int i = 0; i < children.Count; i++)
        {
            if (i > 0) width += Spacing;
            width += children[i].DesiredSize.Width;
        }
        return width;
    }
}
