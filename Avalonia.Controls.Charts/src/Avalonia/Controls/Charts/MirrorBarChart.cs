/*
 * Draws a two-sided horizontal bar chart in which each item in ItemsSource gives a label and two
 * values, read through the configured property paths and drawn as bars growing left and right from
 * a shared center line. Both sides are scaled by the largest absolute value found on either side.
 * Property changes and source collection notifications mark a cached row list and per-type getters
 * dirty. Render rebuilds that cache only when it is dirty or missing, then draws the title,
 * legends, center line, bars and center labels, and records hit regions when interactive.
 * Animation progress and highlight state from the base class scale bar widths and swap brushes.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A mirror bar chart for comparing two datasets side by side.
/// </summary>
public class MirrorBarChart : HighlightableChartBase
{
    public static readonly StyledProperty<System.Collections.IEnumerable?> ItemsSourceProperty =
        AvaloniaProperty.Register<MirrorBarChart, System.Collections.IEnumerable?>(nameof(ItemsSource));
    public static readonly StyledProperty<string?> LeftValuePathProperty =
        AvaloniaProperty.Register<MirrorBarChart, string?>(nameof(LeftValuePath));
    public static readonly StyledProperty<string?> RightValuePathProperty =
        AvaloniaProperty.Register<MirrorBarChart, string?>(nameof(RightValuePath));
    public static readonly StyledProperty<string?> LabelPathProperty =
        AvaloniaProperty.Register<MirrorBarChart, string?>(nameof(LabelPath));
    public static readonly StyledProperty<IBrush?> LeftBrushProperty =
        AvaloniaProperty.Register<MirrorBarChart, IBrush?>(nameof(LeftBrush));
    public static readonly StyledProperty<IBrush?> RightBrushProperty =
        AvaloniaProperty.Register<MirrorBarChart, IBrush?>(nameof(RightBrush));
    public static readonly StyledProperty<double> BarHeightProperty =
        AvaloniaProperty.Register<MirrorBarChart, double>(nameof(BarHeight), 0.7);
    public static readonly StyledProperty<double> CenterGapProperty =
        AvaloniaProperty.Register<MirrorBarChart, double>(nameof(CenterGap), 40);
    public static readonly StyledProperty<string?> LeftTitleProperty =
        AvaloniaProperty.Register<MirrorBarChart, string?>(nameof(LeftTitle));
    public static readonly StyledProperty<string?> RightTitleProperty =
        AvaloniaProperty.Register<MirrorBarChart, string?>(nameof(RightTitle));
    /// <summary>
    /// These colors are used when LeftBrush or RightBrush is null; the last one colors the center
    /// line.
    /// </summary>
    private static readonly Color DefaultLeftColor = Color.Parse("#E91E63");
    private static readonly Color DefaultRightColor = Color.Parse("#2196F3");
    private static readonly Color CenterLineColor = Color.Parse("#9E9E9E");

    /// <summary>
    /// Starts true so the first Render builds _renderData.
    /// </summary>
    private bool _renderCacheDirty = true;
    /// <summary>
    /// The getters are built for one item type; _lastItemType going null forces GetData to rebuild
    /// them with the current paths.
    /// </summary>
    private System.Func<object, double>? _leftValueGetter;
    private System.Func<object, double>? _rightValueGetter;
    private System.Func<object, string?>? _labelGetter;
    private System.Type? _lastItemType;
    /// <summary>
    /// Rows read from ItemsSource, kept between renders so an unchanged source is not re-enumerated
    /// on each frame.
    /// </summary>
    private System.Collections.Generic.List<(string Label, double Left, double Right)>? _renderData;
    /// <summary>
    /// The largest absolute value over both sides, never zero, used as the divisor that turns a
    /// value into a fraction of half the chart width.
    /// </summary>
    private double _maxValue;

    /// <summary>
    /// Clearing the getters matters because each one has a property path built into it, so a path
    /// change must force new getters as well as new rows.
    /// </summary>
    private void InvalidateRenderCache()
    {
        _renderCacheDirty = true;
        _lastItemType = null;
        _leftValueGetter = null;
        _rightValueGetter = null;
        _labelGetter = null;
    }

    static MirrorBarChart()
    {
        // AffectsRender only schedules a redraw. The path and source properties also need the
        // handlers below, or the cached rows would be drawn unchanged; brushes, sizes and titles
        // are read fresh on each Render.
        Visual.AffectsRender<MirrorBarChart>(ItemsSourceProperty,
            LeftValuePathProperty,
            RightValuePathProperty,
            LabelPathProperty,
            LeftBrushProperty,
            RightBrushProperty,
            BarHeightProperty,
            CenterGapProperty,
            LeftTitleProperty,
            RightTitleProperty);
        // Swapping ItemsSource moves the change subscription to the new collection and replays the
        // entry animation.
        ItemsSourceProperty.Changed.AddClassHandler<MirrorBarChart>((x, e) => x.InvalidateSubscriptions(e));
        LeftValuePathProperty.Changed.AddClassHandler<MirrorBarChart>((x, _) => x.InvalidateRenderCache());
        RightValuePathProperty.Changed.AddClassHandler<MirrorBarChart>((x, _) => x.InvalidateRenderCache());
        LabelPathProperty.Changed.AddClassHandler<MirrorBarChart>((x, _) => x.InvalidateRenderCache());
    }

    private void InvalidateSubscriptions(AvaloniaPropertyChangedEventArgs _)
    {
        UpdateCollectionChangedSubscription(
            _.OldValue as System.Collections.IEnumerable,
            _.NewValue as System.Collections.IEnumerable,
            OnSourceCollectionChanged);
        InvalidateRenderCache();
        ReplayAnimation();
    }

    /// <summary>
    /// Any change in the source, of any kind, rebuilds the whole row list on the next render rather
    /// than patching it.
    /// </summary>
    private void OnSourceCollectionChanged(object? _, NotifyCollectionChangedEventArgs __)
    {
        InvalidateRenderCache();
        ReplayAnimation();
        InvalidateVisual();
    }

    /// <summary>
    /// Re-subscribes to the current ItemsSource and rebuilds, since the collection may have changed
    /// while no subscription was attached.
    /// </summary>
    protected override void OnLiveCollectionSubscriptionsAttached()
    {
        base.OnLiveCollectionSubscriptionsAttached();
        UpdateCollectionChangedSubscription(null, ItemsSource, OnSourceCollectionChanged);
        InvalidateRenderCache();
        InvalidateVisual();
    }

    protected override void OnLiveCollectionSubscriptionsDetached()
    {
        // Unsubscribes from the current source before the base class finishes detaching.
        UpdateCollectionChangedSubscription(ItemsSource, null, OnSourceCollectionChanged);
        base.OnLiveCollectionSubscriptionsDetached();
    }

    protected override Avalonia.Automation.Peers.AutomationPeer? OnCreateAutomationPeer()
    {
        return new MirrorBarChartAutomationPeer(this);
    }

    public System.Collections.IEnumerable? ItemsSource
    {
        get => GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }
    public string? LeftValuePath { get => GetValue(LeftValuePathProperty); set => SetValue(LeftValuePathProperty, value); }
    public string? RightValuePath { get => GetValue(RightValuePathProperty); set => SetValue(RightValuePathProperty, value); }
    public string? LabelPath { get => GetValue(LabelPathProperty); set => SetValue(LabelPathProperty, value); }
    public IBrush? LeftBrush { get => GetValue(LeftBrushProperty); set => SetValue(LeftBrushProperty, value); }
    public IBrush? RightBrush { get => GetValue(RightBrushProperty); set => SetValue(RightBrushProperty, value); }
    public double BarHeight { get => GetValue(BarHeightProperty); set => SetValue(BarHeightProperty, value); }
    public double CenterGap { get => GetValue(CenterGapProperty); set => SetValue(CenterGapProperty, value); }
    public string? LeftTitle { get => GetValue(LeftTitleProperty); set => SetValue(LeftTitleProperty, value); }
    public string? RightTitle { get => GetValue(RightTitleProperty); set => SetValue(RightTitleProperty, value); }


    public override void Render(DrawingContext context)
    {
        using var _ = BeginRenderDiagnosticsScope(context);
        RecordRenderSourceDataPoints(ItemsSource);
        base.Render(context);

        var bounds = new Rect(Bounds.Size);
        if (bounds.Width <= 0 || bounds.Height <= 0) return;

        if (!string.IsNullOrEmpty(Title))
        {
            DrawTitle(context, bounds);
        }

        // Cleared here so that a null ItemsSource leaves no hit regions from an earlier frame.
        HitRegions.Clear();

        if (ItemsSource == null) return;

        if (_renderCacheDirty || _renderData == null)
        {
            _renderData = GetData().ToList();
            var maxV = 0.0;
            // One maximum for both sides keeps the halves comparable: rows (3, -8) and (5, 2) give
            // 8, so 5 fills 5/8 of its half.
            foreach (var (_, left, right) in _renderData)
            {
                var absLeft = Math.Abs(left);
                var absRight = Math.Abs(right);
                if (absLeft > maxV) maxV = absLeft;
                if (absRight > maxV) maxV = absRight;
            }

            // With all values zero the divisor becomes 1, which avoids dividing by zero and leaves
            // every bar with zero width.
            _maxValue = maxV == 0 ? 1 : maxV;
            _renderCacheDirty = false;
        }

        var data = _renderData;
        // An empty source draws only the title.
        if (data.Count == 0) return;

        var titleHeight = MeasureTitleHeight();
        var legendHeight = 25;
        // The plot area is inset 10 px at left, right and bottom, and sits below the title and a
        // fixed 25 px legend band; a 400 px wide control gives a 380 px wide area.
        var chartBounds = new Rect(10, titleHeight + legendHeight, bounds.Width - 20, bounds.Height - titleHeight - legendHeight - 10);

        var maxValue = _maxValue;
        var centerX = chartBounds.Left + chartBounds.Width / 2;
        // Each side gets half of what remains after the center gap: 380 wide with a gap of 40
        // gives halfWidth 170 on each side of centerX 200.
        var halfWidth = (chartBounds.Width - CenterGap) / 2;
        // Rows share the height equally and BarHeight is a fraction of a row: 300 px over 3 rows
        // gives 100 px rows and, at 0.7, 70 px bars.
        var rowHeight = chartBounds.Height / data.Count;
        var barHeight = rowHeight * BarHeight;

        var leftBrush = LeftBrush ?? SolidBrushCache.GetSolidBrush(DefaultLeftColor, 1);
        var rightBrush = RightBrush ?? SolidBrushCache.GetSolidBrush(DefaultRightColor, 1);

        // Draw legend
        DrawLegend(context, LeftTitle ?? "Left", centerX - halfWidth / 2, titleHeight + 5, leftBrush);
        // Each legend is centered over the middle of its own half.
        DrawLegend(context, RightTitle ?? "Right", centerX + halfWidth / 2, titleHeight + 5, rightBrush);

        // Draw center line
        var centerLinePen = PenCache.GetPen(SolidBrushCache.GetSolidBrush(CenterLineColor, 1), 1, null, PenLineCap.Flat, PenLineJoin.Miter);
        context.DrawLine(centerLinePen, new Point(centerX, chartBounds.Top), new Point(centerX, chartBounds.Bottom));

        HitRegions.Clear();

        for (int i = 0; i < data.Count; i++)
        {
            var (label, left, right) = data[i];
            // Centers the bar in its row: with a 100 px row and a 70 px bar it starts 15 px below
            // the row top.
            var y = chartBounds.Top + i * rowHeight + (rowHeight - barHeight) / 2;

            var progress = EasedProgress;
            // The sign is dropped, so a negative value draws in the same direction as a positive
            // one; the hit region still gets the signed value.
            var leftValue = Math.Abs(left) / maxValue;
            var rightValue = Math.Abs(right) / maxValue;

            // Apply animation - calculate actual pixel widths
            double leftBarWidth = leftValue * halfWidth;
            double rightBarWidth = rightValue * halfWidth;
            // Without animation the bars are drawn at full width whatever EasedProgress holds.
            if (IsAnimationEnabled)
            {
                leftBarWidth *= progress;
                rightBarWidth *= progress;
            }

            var leftFillBrush = leftBrush;
            var rightFillBrush = rightBrush;
            // Highlighting is decided per row index, so both bars of a row share it.
            if (IsHighlightEnabled && IsHighlightActive)
            {
                leftFillBrush = GetHighlightBrush(leftFillBrush, this, i);
                rightFillBrush = GetHighlightBrush(rightFillBrush, this, i);
            }

            // Left bar (left side, goes from center to left)
            var leftRect = new Rect(centerX - CenterGap / 2 - leftBarWidth, y, leftBarWidth, barHeight);
            // The left bar's right edge sits half the gap left of center and it grows leftward:
            // centerX 200, gap 40 and width 85 span x 95 to 180.
            context.DrawRectangle(leftFillBrush, null, leftRect, 2, 2);
            if (IsInteractive())
            {
                // The tooltip text joins the row label with the side title, falling back to "Left"
                // as the legend does.
                HitRegions.Add(new DataPointHitRegion(leftRect, this, i, $"{label} ({LeftTitle ?? "Left"})", left));
            }

            // Right bar (right side, goes from center to right)
            var rightRect = new Rect(centerX + CenterGap / 2, y, rightBarWidth, barHeight);
            context.DrawRectangle(rightFillBrush, null, rightRect, 2, 2);
            if (IsInteractive())
            {
                HitRegions.Add(new DataPointHitRegion(rightRect, this, i, $"{label} ({RightTitle ?? "Right"})", right));
            }

            // Label in center
            if (!string.IsNullOrEmpty(label))
            {
                var typeface = CachedTypeface;
                // The label is drawn at size 10 in the middle of the row, centered horizontally on
                // centerX and vertically on the bar.
                var formattedText = FormattedTextCache.GetFormattedText(label!, 10, GetEffectiveLabelForeground(), typeface);
                context.DrawText(formattedText, new Point(centerX - formattedText.Width / 2, y + (barHeight - formattedText.Height) / 2));
            }
        }
    }

    /// <summary>
    /// The title is centered horizontally at a fixed 5 px from the top, in bold at size 16.
    /// </summary>
    protected override void DrawTitle(DrawingContext context, Rect bounds)
    {
        var typeface = CachedBoldTypeface;
        var formattedText = FormattedTextCache.GetFormattedText(Title!, 16, GetEffectiveLabelForeground(), typeface);
        context.DrawText(formattedText, new Point((bounds.Width - formattedText.Width) / 2, 5));
    }

    /// <summary>
    /// The x passed in is the center of the text, not its left edge.
    /// </summary>
    private void DrawLegend(DrawingContext context, string text, double x, double y, IBrush brush)
    {
        var typeface = CachedBoldTypeface;
        var formattedText = FormattedTextCache.GetFormattedText(text, 12, brush, typeface);
        context.DrawText(formattedText, new Point(x - formattedText.Width / 2, y));
    }

    /// <summary>
    /// A built getter is used when there is one, with NaN as the fallback value when reading fails;
    /// otherwise the value is looked up by path. A NaN never raises the maximum in Render, since
    /// every comparison with NaN is false.
    /// </summary>
    private static double GetValue(System.Func<object, double>? getter, string? path, object item, System.Type itemType)
    {
        if (getter != null)
        {
            return PropertyAccessor.InvokeOrDefault(
                getter,
                item,
                $"reading mirror bar value from '{itemType.Name}'",
                double.NaN);
        }

        return PropertyAccessor.GetPropertyValue<double>(item, path);
    }

    /// <summary>
    /// Lazy sequence of rows, enumerated once when Render rebuilds its cache. Null items are
    /// skipped, so a row index can differ from the item's position in the source.
    /// </summary>
    private System.Collections.Generic.IEnumerable<(string Label, double Left, double Right)> GetData()
    {
        if (ItemsSource == null) yield break;
        foreach (var item in ItemsSource)
        {
            if (item == null) continue;

            var itemType = item.GetType();
            // Getters are rebuilt whenever an item's type differs from the previous item's, so a
            // source that alternates types rebuilds them on every item. A null path is passed as
            // an empty string.
            if (_lastItemType != itemType)
            {
                _lastItemType = itemType;
                _leftValueGetter = PropertyAccessor.CreateGetter<double>(itemType, LeftValuePath ?? string.Empty);
                _rightValueGetter = PropertyAccessor.CreateGetter<double>(itemType, RightValuePath ?? string.Empty);
                _labelGetter = PropertyAccessor.CreateGetter<string>(itemType, LabelPath ?? string.Empty);
            }

            var left = GetValue(_leftValueGetter, LeftValuePath, item, itemType);
            var right = GetValue(_rightValueGetter, RightValuePath, item, itemType);
            string? label;
            // When no label getter could be built, the label is looked up by path for each item.
            if (_labelGetter == null)
            {
                label = PropertyAccessor.GetPropertyValue<string>(item, LabelPath);
            }
            else
            {
                label = _labelGetter(item);
            }

            // The label may be null; Render then skips drawing it.
            yield return (label, left, right);
        }
    }
}
