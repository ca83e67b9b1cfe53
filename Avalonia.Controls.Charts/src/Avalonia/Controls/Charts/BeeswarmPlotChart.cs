/*
 * Draws a beeswarm chart, a column of non-overlapping dots per category, with each dot's vertical
 * position showing a numeric value. Render redraws every frame but rebuilds the layout only when
 * the invalid flag is set, the control size changes or no series is cached. Rebuilding groups the
 * items by category, maps each value to a y coordinate across the shared min–max range, and places
 * dots by searching sideways for a free spot. Property changes, collection changes and
 * live-subscription attachment all feed into one invalidation method, which also drops the cached
 * property getters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Beeswarm plot (bee swarm / strip plot) for categorical data.
/// Each category is displayed as a column of colored dots encoding a value.
/// </summary>
public class BeeswarmPlotChart : ChartBase
{
    #region Styled Properties

    /// <summary>Identifies the <see cref="ItemsSource"/> property.</summary>
    public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
        AvaloniaProperty.Register<BeeswarmPlotChart, IEnumerable?>(nameof(ItemsSource));

    /// <summary>Identifies the <see cref="CategoryPath"/> property.</summary>
    public static readonly StyledProperty<string?> CategoryPathProperty =
        AvaloniaProperty.Register<BeeswarmPlotChart, string?>(nameof(CategoryPath));

    /// <summary>Identifies the <see cref="ValuePath"/> property.</summary>
    public static readonly StyledProperty<string?> ValuePathProperty =
        AvaloniaProperty.Register<BeeswarmPlotChart, string?>(nameof(ValuePath));

    /// <summary>Identifies the <see cref="PointRadius"/> property.</summary>
    public static readonly StyledProperty<double> PointRadiusProperty =
        AvaloniaProperty.Register<BeeswarmPlotChart, double>(nameof(PointRadius), 5.0);

    /// <summary>Identifies the <see cref="Fill"/> brush property.</summary>
    public static readonly StyledProperty<IBrush?> FillProperty =
        AvaloniaProperty.Register<BeeswarmPlotChart, IBrush?>(nameof(Fill));

    /// <summary>Identifies the <see cref="Stroke"/> brush property.</summary>
    public static readonly StyledProperty<IBrush?> StrokeProperty =
        AvaloniaProperty.Register<BeeswarmPlotChart, IBrush?>(nameof(Stroke));

    /// <summary>Identifies the <see cref="StrokeThickness"/> property.</summary>
    public static readonly StyledProperty<double> StrokeThicknessProperty =
        AvaloniaProperty.Register<BeeswarmPlotChart, double>(nameof(StrokeThickness), 1.0);

    /// <summary>Identifies the <see cref="ShowCategoryLabels"/> property.</summary>
    public static readonly StyledProperty<bool> ShowCategoryLabelsProperty =
        AvaloniaProperty.Register<BeeswarmPlotChart, bool>(nameof(ShowCategoryLabels), true);

    /// <summary>Identifies the <see cref="ShowAxes"/> property.</summary>
    public static readonly StyledProperty<bool> ShowAxesProperty =
        AvaloniaProperty.Register<BeeswarmPlotChart, bool>(nameof(ShowAxes), true);

    #endregion

    #region Constructor

    /// <summary>
    /// Registers the render-affecting properties and the handlers that clear cached layout and
    /// getters when data, paths or appearance inputs change.
    /// </summary>
    static BeeswarmPlotChart()
    {
        Visual.AffectsRender<BeeswarmPlotChart>(
            ItemsSourceProperty, CategoryPathProperty, ValuePathProperty,
            PointRadiusProperty, FillProperty, StrokeProperty, StrokeThicknessProperty,
            ShowCategoryLabelsProperty, ShowAxesProperty, PointRadiusProperty);

        // Moves the CollectionChanged subscription from the old source to the new one, so only the
        // current collection triggers relayouts, then restarts the entry animation.
        ItemsSourceProperty.Changed.AddClassHandler<BeeswarmPlotChart>((x, e) => {
            x.UpdateCollectionChangedSubscription(e.OldValue, e.NewValue, x.OnItemsSourceCollectionChanged);
            x.InvalidateBeeswarmCachesForLayoutAndReflection();
            x.ReplayAnimation();
        });
        // Stroke, StrokeThickness and ShowAxes need no invalidation because Render reads them on
        // every pass rather than caching them.
        CategoryPathProperty.Changed.AddClassHandler<BeeswarmPlotChart>((x, _) => x.InvalidateBeeswarmCachesForLayoutAndReflection());
        ValuePathProperty.Changed.AddClassHandler<BeeswarmPlotChart>((x, _) => x.InvalidateBeeswarmCachesForLayoutAndReflection());
        PaletteProperty.Changed.AddClassHandler<BeeswarmPlotChart>((x, _) => x.InvalidateBeeswarmCachesForLayoutAndReflection());
        FillProperty.Changed.AddClassHandler<BeeswarmPlotChart>((x, _) => x.InvalidateBeeswarmCachesForLayoutAndReflection());
        PointRadiusProperty.Changed.AddClassHandler<BeeswarmPlotChart>((x, _) => x.InvalidateBeeswarmCachesForLayoutAndReflection());
    }

    #endregion

    #region Properties

    /// <summary>Gets or sets the data collection.</summary>
    public IEnumerable? ItemsSource
    {
        get => GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    /// <summary>Gets or sets the property path for the category (column) label.</summary>
    public string? CategoryPath
    {
        get => GetValue(CategoryPathProperty);
        set => SetValue(CategoryPathProperty, value);
    }

    /// <summary>Gets or sets the property path for the numeric value.</summary>
    public string? ValuePath
    {
        get => GetValue(ValuePathProperty);
        set => SetValue(ValuePathProperty, value);
    }

    /// <summary>Gets or sets the dot radius in pixels.</summary>
    public double PointRadius
    {
        get => GetValue(PointRadiusProperty);
        set => SetValue(PointRadiusProperty, value);
    }

    /// <summary>Gets or sets the fill brush.</summary>
    public IBrush? Fill
    {
        get => GetValue(FillProperty);
        set => SetValue(FillProperty, value);
    }

    /// <summary>Gets or sets the stroke brush.</summary>
    public IBrush? Stroke
    {
        get => GetValue(StrokeProperty);
        set => SetValue(StrokeProperty, value);
    }

    /// <summary>Gets or sets the stroke thickness.</summary>
    public double StrokeThickness
    {
        get => GetValue(StrokeThicknessProperty);
        set => SetValue(StrokeThicknessProperty, value);
    }

    /// <summary>Gets or sets whether category labels along the horizontal axis are shown.</summary>
    public bool ShowCategoryLabels
    {
        get => GetValue(ShowCategoryLabelsProperty);
        set => SetValue(ShowCategoryLabelsProperty, value);
    }

    /// <summary>Gets or sets whether axes (grid, ticks, labels) are shown.</summary>
    public bool ShowAxes
    {
        get => GetValue(ShowAxesProperty);
        set => SetValue(ShowAxesProperty, value);
    }

    #endregion

    #region Cached render data (invalidated when layout or data mapping changes)

    /// <summary>
    /// Layout cache: grouped values and positioned dots are reused across renders.
    /// _lastBeeRenderSize records the control size they were computed for. The element type and
    /// getters persist until the item type changes or an invalidation clears them.
    /// </summary>
    private bool _beeswarmCacheInvalid = true;
    private Type? _cachedElementType;
    private Func<object, string>? _categoryGetter;
    private Func<object, double>? _valueGetter;
    private Dictionary<string, List<(double Value, object Item)>>? _beeCachedGroups;
    private List<(IBrush Fill, List<(Point Pos, double Value, object Item)> Points, string Label)>? _beeCachedSeries;
    private Size _lastBeeRenderSize;

    /// <summary>
    /// Any add, remove or reset in the live collection forces a full relayout and replays the
    /// animation.
    /// </summary>
    private void OnItemsSourceCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        InvalidateBeeswarmCachesForLayoutAndReflection();
        ReplayAnimation();
        InvalidateVisual();
    }

    /// <summary>
    /// Clearing the cached type as well as the getters makes GroupItemsByCategory rebuild the
    /// getters on its next item, so a new CategoryPath or ValuePath takes effect.
    /// </summary>
    private void InvalidateBeeswarmCachesForLayoutAndReflection()
    {
        _beeswarmCacheInvalid = true;
        _cachedElementType = null;
        _categoryGetter = null;
        _valueGetter = null;
    }

    #endregion

    #region Live collection hooks

    /// <inheritdoc />
    protected override void OnLiveCollectionSubscriptionsAttached()
    {
        // Subscribes from null to the current source, because the property-changed handler only
        // runs on later changes.
        base.OnLiveCollectionSubscriptionsAttached();
        UpdateCollectionChangedSubscription(null, ItemsSource, OnItemsSourceCollectionChanged);
        InvalidateBeeswarmCachesForLayoutAndReflection();
        InvalidateVisual();
    }

    /// <inheritdoc />
    protected override void OnLiveCollectionSubscriptionsDetached()
    {
        // Unsubscribes before the base detach logic, mirroring the attach order.
        UpdateCollectionChangedSubscription(ItemsSource, null, OnItemsSourceCollectionChanged);
        base.OnLiveCollectionSubscriptionsDetached();
    }

    #endregion

    /// <inheritdoc />
    protected override AutomationPeer OnCreateAutomationPeer()
        => new BeeswarmPlotChartAutomationPeer(this);

    #region Rendering

    public override void Render(DrawingContext context)
    {
        base.Render(context);

        var bounds = new Rect(Bounds.Size);
        if (bounds.Width <= 0 || bounds.Height <= 0)
            return;

        DrawTitle(context, bounds);

        // Hit regions are cleared before the null-source return so stale dots cannot be hit after
        // the source is removed.
        HitRegions.Clear();
        if (ItemsSource is null)
            return;

        var plotBounds = ChartLayoutHelper.SnapToPixels(GetPlotBoundsWithTitle(bounds));

        // An empty source or one with only null items leaves the series null, so the layout is
        // retried on every render until data arrives.
        if (_beeswarmCacheInvalid || bounds.Size != _lastBeeRenderSize || _beeCachedSeries is null)
        {
            RecomputeBeeswarmLayout(plotBounds);
            _beeswarmCacheInvalid = false;
            _lastBeeRenderSize = bounds.Size;
        }

        if (_beeCachedSeries is null || _beeCachedSeries.Count == 0)
            return;

        var textColor = GetThemeAwareForeground();
        var typeface = CachedTypeface;

        if (ShowAxes)
        {
            // The axis spans the same min and max as RecomputeBeeswarmLayout. Those groups are
            // always set whenever a non-empty series exists.
            var allValues = _beeCachedGroups!.SelectMany(g => g.Value.Select(v => v.Value)).ToList();
            if (allValues.Count > 0)
                ChartLayoutHelper.DrawYAxis(context, plotBounds, allValues.Min(), allValues.Max(), textColor, typeface);
        }

        var strokeBrush = Stroke ?? Brushes.White;
        // A zero or negative thickness draws fills only, with no outline.
        var strokePen = StrokeThickness > 0 ? PenCache.GetPen(strokeBrush, StrokeThickness, null, PenLineCap.Flat, PenLineJoin.Miter)
            : null;

        HitRegions.Clear();
        for (int s = 0; s < _beeCachedSeries.Count; s++)
        {
            var entry = _beeCachedSeries[s];
            for (int i = 0; i < entry.Points.Count; i++)
            {
                var pt = entry.Points[i];
                var pos = pt.Pos;
                // The drawn radius grows with the animation progress, but the hit rectangle below
                // always uses the full PointRadius, so dots are clickable at their final size.
                var r = PointRadius * EasedProgress;
                context.DrawEllipse(entry.Fill, strokePen, pos, r, r);

                if (IsInteractive())
                {
                    // The index passed here is the dot's position within its category after
                    // sorting by value, not its index in ItemsSource.
                    HitRegions.Add(new DataPointHitRegion(
                        new Rect(pos.X - PointRadius, pos.Y - PointRadius, PointRadius * 2, PointRadius * 2),
                        this,
                        i,
                        entry.Label,
                        pt.Value,
                        pt.Item,
                        null));
                }
            }

            if (ShowCategoryLabels)
            {
                var catRaw = entry.Label;
                var ft = FormattedTextCache.GetFormattedText(catRaw, 11, textColor, typeface);
                // Columns have equal widths, so each label is centred in the same slot that
                // RecomputeBeeswarmLayout used for that category's centerX.
                double colWidth = plotBounds.Width / _beeCachedSeries.Count;
                double x = plotBounds.Left + (s + 0.5) * colWidth - ft.Width / 2;
                context.DrawText(ft, new Point(x, plotBounds.Bottom + 5));
            }
        }
    }

    private void RecomputeBeeswarmLayout(Rect plotBounds)
    {
        // Enumerates the source once into a list. An empty source leaves the series null, and
        // Render then draws nothing.
        var items = ItemsSource!.Cast<object>().ToList();
        if (items.Count == 0)
        {
            _beeCachedSeries = null;
            return;
        }

        _beeCachedGroups = GroupItemsByCategory(items);
        if (_beeCachedGroups.Count == 0)
        {
            _beeCachedSeries = null;
            return;
        }

        var allValues = _beeCachedGroups.SelectMany(g => g.Value.Select(v => v.Value)).ToList();
        var minVal = allValues.Min();
        var maxVal = allValues.Max();
        var valRange = maxVal - minVal;
        // When all values are equal the range would be zero, so it becomes 1. For example, with
        // every value 7, (7-7)/1 = 0 puts all dots on the bottom edge.
        if (valRange <= 0) valRange = 1;

        double colWidth = plotBounds.Width / _beeCachedGroups.Count;
        var categories = _beeCachedGroups.Keys.ToList();
        _beeCachedSeries = new List<(IBrush Fill, List<(Point Pos, double Value, object Item)> Points, string Label)>();

        for (int s = 0; s < categories.Count; s++)
        {
            var cat = categories[s];
            var dataPts = _beeCachedGroups[cat];
            double centerX = plotBounds.Left + (s + 0.5) * colWidth;
            // Fill overrides the palette. Without it, each category takes its palette brush by
            // column index.
            var brush = Fill ?? GetSeriesBrush(s);

            var positioned = PositionPointsInBee(dataPts, centerX, plotBounds, minVal, valRange);
            _beeCachedSeries.Add((brush, positioned, cat));
        }
    }

    /// <summary>
    /// Places dots in ascending value order. Each dot first tries the column centre, then moves
    /// outward in small alternating steps until it is at least one step away from every earlier
    /// dot.
    /// </summary>
    private List<(Point Pos, double Value, object Item)> PositionPointsInBee(
        List<(double Value, object Item)> dataPts, double centerX, Rect plotBounds,
        double minVal, double valRange)
    {
        var positioned = new List<(Point Pos, double Value, object Item)>();

        var sorted = dataPts.OrderBy(v => v.Value).ToList();

        var placed = new List<Point>();
        // With PointRadius 5, step is 11, meaning two radii plus a 1-pixel gap between dot
        // centres.
        double step = PointRadius * 2 + 1;
        double stepSq = step * step;

        foreach (var (value, item) in sorted)
        {
            // Linear map from value to y. With Bottom 300, Height 200, min 0, range 10 and value
            // 5, y = 300 - 0.5*200 = 200.
            double y = plotBounds.Bottom - (value - minVal) / valRange * plotBounds.Height;
            double baseX = centerX;
            double offset = 0;
            int sign = 1;
            bool placedFlag = false;

            // Caps the search. With width 400 and step 11, 400/1.1*2 gives 727, plus 100 makes 827
            // tries; the half-width offset limit is usually reached first, at about 364.
            int maxIter = (int)(plotBounds.Width / (step * 0.1) * 2) + 100;
            int iter = 0;

            while (!placedFlag && iter++ < maxIter)
            {
                double testX = baseX + offset * sign;
                bool collision = false;
                // Scans the most recently placed dots first. Dots more than a step away vertically
                // cannot collide and are skipped.
                for (int i = placed.Count - 1; i >= 0; i--)
                {
                    var p = placed[i];
                    double dy = Math.Abs(p.Y - y);
                    if (dy >= step)
                    {
                        if (p.Y < y - step) break;
                        continue;
                    }

                    double dx = Math.Abs(p.X - testX);
                    if (dx >= step) continue;

                    // A collision means the centres are closer than step, so the circles overlap
                    // or sit less than 1 pixel apart.
                    if (dx * dx + dy * dy < stepSq)
                    {
                        collision = true;
                        break;
                    }
                }

                if (!collision)
                {
                    baseX = testX;
                    placedFlag = true;
                }
                else
                {
                    // Candidates alternate +offset then -offset, and the offset grows by step/10
                    // after both sides fail. With step 11 this tries 0, 0, +1.1, -1.1, +2.2, …
                    if (sign == 1) sign = -1;
                    else
                    {
                        sign = 1;
                        offset += step * 0.1;
                    }

                    // Once the offset passes half the plot width, the current candidate is
                    // accepted even if it overlaps.
                    if (offset > plotBounds.Width / 2) { baseX = testX; placedFlag = true; }
                }
            }

            // If the iteration cap ends the loop first, baseX is still centerX and the dot sits on
            // the column centre.
            var pos = new Point(baseX, y);
            placed.Add(pos);
            positioned.Add((pos, value, item));
        }

        return positioned;
    }

    private Dictionary<string, List<(double Value, object Item)>> GroupItemsByCategory(List<object> items)
    {
        var groups = new Dictionary<string, List<(double Value, object Item)>>();
        foreach (var item in items)
        {
            if (item is null)
                continue;

            var type = item.GetType();
            // Getters are rebuilt only when the item type differs from the previous item's, so a
            // uniform list builds them once. A null path is passed as an empty string.
            if (_cachedElementType != type)
            {
                _cachedElementType = type;
                _categoryGetter = PropertyAccessor.CreateGetter<string>(type, CategoryPath ?? string.Empty);
                _valueGetter = PropertyAccessor.CreateGetter<double>(type, ValuePath ?? string.Empty);
            }

            // Items whose category resolves to null are grouped under "Default".
            string category = (_categoryGetter != null
                ? _categoryGetter(item)
                : PropertyAccessor.GetPropertyValue<string>(item, CategoryPath)) ?? "Default";

            double value;
            // Failures while reading through the getter yield 0.0 instead of throwing, and the
            // message names the item type for diagnostics.
            if (_valueGetter != null)
                value = PropertyAccessor.InvokeOrDefault<double>(_valueGetter, item, "reading beeswarm value from '" + type.Name + "'", 0.0);
            else
                value = PropertyAccessor.GetPropertyValue<double>(item, ValuePath);

            // Dictionary keys use ordinal, case-sensitive string equality. Categories appear in
            // enumeration order, which sets each column's index and palette colour.
            if (!groups.ContainsKey(category))
                groups[category] = new List<(double Value, object Item)>();
            groups[category].Add((value, item));
        }

        return groups;
    }
    #endregion
}
