/*
 * Draws a parallel coordinates chart in which each item of ItemsSource becomes one line across a
 * row of vertical axes. The line's height on each axis is the item's value at that axis's
 * ValuePath, scaled between the axis Minimum and Maximum. Changes to the Axes collection and to
 * each axis are tracked through reference-counted PropertyChanged subscriptions, and they drop the
 * cached per-type value getters. Changes to the data clear the hidden-series set and the legend
 * cache. Render draws the axes first, then the lines clipped to a reveal width, then the legend.
 * Legend items and drawn lines share one positional series index, which is how legend toggles find
 * their lines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Collections;
using Avalonia.Media;
using Avalonia.Metadata;
using Avalonia.Rendering;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Represents a parallel coordinates chart with multiple vertical axes.
/// </summary>
public class ParallelCoordinatesChart : ChartBase
{
    /// <summary>
    /// Above this item count, and only when CurveTension is zero or less, Render draws each segment
    /// with DrawLine instead of building a StreamGeometry per line; the check needs ItemsSource to
    /// be an ICollection so Count is available.
    /// </summary>
    private const int LargeDatasetThreshold = 10000;
    /// <summary>
    /// Set by EnsureLegendItems and cleared by InvalidateLegendItems; while true, the cached
    /// _legendItems list is returned without enumerating ItemsSource again.
    /// </summary>
    private bool _legendItemsCacheValid;
    /// <summary>
    /// Item type the compiled getters were built for; null forces EnsureCompiledValueGetters to
    /// rebuild on the next item.
    /// </summary>
    private Type? _compiledItemsType;

    /// <summary>
    /// Identifies the ItemsSource avalonia property.
    /// </summary>
    public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
        AvaloniaProperty.Register<ParallelCoordinatesChart, IEnumerable?>(nameof(ItemsSource));

    /// <summary>
    /// Identifies the BrushPath avalonia property.
    /// </summary>
    public static readonly StyledProperty<string?> BrushPathProperty =
        AvaloniaProperty.Register<ParallelCoordinatesChart, string?>(nameof(BrushPath));

    /// <summary>
    /// Identifies the LegendLabelPath avalonia property.
    /// </summary>
    public static readonly StyledProperty<string?> LegendLabelPathProperty =
        AvaloniaProperty.Register<ParallelCoordinatesChart, string?>(nameof(LegendLabelPath));

    /// <summary>
    /// Identifies the StrokeThickness avalonia property.
    /// </summary>
    public static readonly StyledProperty<double> StrokeThicknessProperty =
        AvaloniaProperty.Register<ParallelCoordinatesChart, double>(nameof(StrokeThickness), 2.0);

    /// <summary>
    /// Identifies the CurveTension avalonia property.
    /// </summary>
    public static readonly StyledProperty<double> CurveTensionProperty =
        AvaloniaProperty.Register<ParallelCoordinatesChart, double>(nameof(CurveTension), 0.0);

    static ParallelCoordinatesChart()
    {
        // Any change to these properties, including the inherited ShowLegend, triggers a redraw.
        AffectsRender<ParallelCoordinatesChart>(
            ItemsSourceProperty,
            BrushPathProperty,
            LegendLabelPathProperty,
            StrokeThicknessProperty,
            CurveTensionProperty,
            ShowLegendProperty);

        // An ItemsSource change needs more than a redraw: the collection-change handler is moved,
        // hidden series are cleared and caches are dropped.
        ItemsSourceProperty.Changed.AddClassHandler<ParallelCoordinatesChart>((x, e) => x.OnItemsSourceChanged(e));
        // The brush and label paths feed legend colors and text, so both drop the cached legend
        // items.
        BrushPathProperty.Changed.AddClassHandler<ParallelCoordinatesChart>((x, _) => x.InvalidateLegendItems());
        LegendLabelPathProperty.Changed.AddClassHandler<ParallelCoordinatesChart>((x, _) => x.InvalidateLegendItems());
    }

    private readonly AvaloniaList<ParallelAxis> _axes = new AvaloniaList<ParallelAxis>();
    /// <summary>
    /// Counts how many times each axis instance sits in Axes. An axis added twice gets one handler,
    /// and that handler is removed only when its last occurrence leaves the collection.
    /// </summary>
    private readonly Dictionary<ParallelAxis, int> _axisSubscriptionCounts = new Dictionary<ParallelAxis, int>();
    /// <summary>
    /// Positions in ItemsSource enumeration order of series hidden through the legend; cleared
    /// whenever the data changes because the positions may then point at other items.
    /// </summary>
    private readonly HashSet<int> _hiddenSeriesIndices = new HashSet<int>();
    private readonly List<ChartLegendItem> _legendItems = new List<ChartLegendItem>();
    /// <summary>
    /// One getter per axis, indexed like Axes and built for _compiledItemsType; the empty array is
    /// the invalidated state.
    /// </summary>
    private Func<object, double>[] _compiledAxisValueGetters = Array.Empty<Func<object, double>>();

    public ParallelCoordinatesChart()
    {
        // Axes is empty at construction, so subscribing here misses no items.
        Axes.CollectionChanged += OnAxesCollectionChanged;
    }

    /// <summary>
    /// Keeps axis subscriptions in step with Axes. Reset carries no OldItems, so it rebuilds from
    /// the current contents. For Replace or Move, old items are removed before new ones are added,
    /// so a moved axis ends with the same count it started with.
    /// </summary>
    private void OnAxesCollectionChanged(
        object? sender,
        NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Reset)
        {
            ResetAxisSubscriptions();
        }
        else
        {
            if (e.OldItems is not null)
            {
                foreach (ParallelAxis axis in e.OldItems)
                {
                    RemoveAxisSubscription(axis);
                }
            }

            if (e.NewItems is not null)
            {
                foreach (ParallelAxis axis in e.NewItems)
                {
                    AddAxisSubscription(axis);
                }
            }
        }

        InvalidateVisual();
        // Getters are indexed by axis position, so any change to the collection makes them stale.
        InvalidateCompiledValueGetters();
    }

    /// <summary>
    /// Example: adding axis A twice gives a count of 1 with the handler attached, then a count of 2
    /// with no second handler.
    /// </summary>
    private void AddAxisSubscription(
        ParallelAxis axis)
    {
        if (_axisSubscriptionCounts.TryGetValue(axis, out int count))
        {
            _axisSubscriptionCounts[axis] = count + 1;
            return;
        }

        _axisSubscriptionCounts[axis] = 1;
        axis.PropertyChanged += OnAxisPropertyChanged;
    }

    private void RemoveAxisSubscription(
        ParallelAxis axis)
    {
        // Axes that were never tracked are ignored, so a stray removal cannot push a count below
        // zero or detach a handler twice.
        if (!_axisSubscriptionCounts.TryGetValue(axis, out int count))
        {
            return;
        }

        if (count == 1)
        {
            _axisSubscriptionCounts.Remove(axis);
            axis.PropertyChanged -= OnAxisPropertyChanged;
            return;
        }

        _axisSubscriptionCounts[axis] = count - 1;
    }

    private void ResetAxisSubscriptions()
    {
        // Detaches from every tracked axis before Clear, since the dictionary must not change
        // while its keys are enumerated.
        foreach (ParallelAxis axis in _axisSubscriptionCounts.Keys)
        {
            axis.PropertyChanged -= OnAxisPropertyChanged;
        }

        _axisSubscriptionCounts.Clear();

        // Counts are rebuilt from the live collection, so duplicates are counted again.
        foreach (ParallelAxis axis in Axes)
        {
            AddAxisSubscription(axis);
        }
    }

    private void OnAxisPropertyChanged(
        object? sender,
        AvaloniaPropertyChangedEventArgs e)
    {
        // Reacts to any axis property, not only ValuePath, Minimum or Maximum, so the getters are
        // rebuilt more often than strictly needed.
        InvalidateCompiledValueGetters();
        InvalidateVisual();
    }

    private void OnItemsSourceChanged(
        AvaloniaPropertyChangedEventArgs e)
    {
        // Passes the old and new sources to the base helper so data-change notifications follow
        // the current ItemsSource.
        UpdateCollectionChangedSubscription(
            e.OldValue,
            e.NewValue,
            OnDataCollectionChanged);
        // Hidden indices refer to positions in the old data, so they are discarded.
        _hiddenSeriesIndices.Clear();
        InvalidateCompiledValueGetters();
        InvalidateLegendItems();
        ReplayAnimation();
    }

    private void OnDataCollectionChanged(
        object? sender,
        NotifyCollectionChangedEventArgs e)
    {
        // Adds, removes and resets can shift positions, so hidden series are cleared here too,
        // then the legend is rebuilt lazily.
        _hiddenSeriesIndices.Clear();
        InvalidateLegendItems();
        ReplayAnimation();
        InvalidateVisual();
    }

    protected override void OnLiveCollectionSubscriptionsAttached()
    {
        base.OnLiveCollectionSubscriptionsAttached();
        // A null old value means only the current ItemsSource is hooked when live subscriptions
        // start.
        UpdateCollectionChangedSubscription(
            null,
            ItemsSource,
            OnDataCollectionChanged);
        ReplayAnimation();
        InvalidateVisual();
    }

    protected override void OnLiveCollectionSubscriptionsDetached()
    {
        // Unhooks the data source before the base detaches, the reverse of the attach order.
        UpdateCollectionChangedSubscription(
            ItemsSource,
            null,
            OnDataCollectionChanged);
        base.OnLiveCollectionSubscriptionsDetached();
    }

    /// <summary>
    /// Gets the axes collection.
    /// </summary>
    [Content]
    public AvaloniaList<ParallelAxis> Axes => _axes;

    /// <summary>
    /// Gets or sets the ItemsSource property value.
    /// </summary>
    public IEnumerable? ItemsSource
    {
        get => GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    /// <summary>
    /// Gets or sets the optional path to obtain line color from data items.
    /// </summary>
    public string? BrushPath
    {
        get => GetValue(BrushPathProperty);
        set => SetValue(BrushPathProperty, value);
    }

    /// <summary>
    /// Gets or sets the optional path to obtain legend labels from data items.
    /// </summary>
    public string? LegendLabelPath
    {
        get => GetValue(LegendLabelPathProperty);
        set => SetValue(LegendLabelPathProperty, value);
    }

    /// <summary>
    /// Gets or sets the StrokeThickness property value.
    /// </summary>
    public double StrokeThickness
    {
        get => GetValue(StrokeThicknessProperty);
        set => SetValue(StrokeThicknessProperty, value);
    }

    /// <summary>
    /// Gets or sets the CurveTension property value.
    /// </summary>
    public double CurveTension
    {
        get => GetValue(CurveTensionProperty);
        set => SetValue(CurveTensionProperty, value);
    }

    protected override IReadOnlyList<ChartLegendItem> GetLegendItemsCore()
    {
        return EnsureLegendItems();
    }

    /// <summary>
    /// Builds one legend item per ItemsSource entry, including entries that cannot be drawn, in
    /// enumeration order. The loop variable index is captured by each ToggleAction, so every item
    /// toggles its own series.
    /// </summary>
    private List<ChartLegendItem> EnsureLegendItems()
    {
        if (_legendItemsCacheValid)
        {
            return _legendItems;
        }

        _legendItems.Clear();

        foreach ((int index, object source, string label) in CollectSeriesSources())
        {
            // Resolved the same way as the line brush in Render, but without the 0.7 opacity
            // applied to lines.
            IBrush brush = ResolveLineBrush(source, index);
            _legendItems.Add(new ChartLegendItem
            {
                Text = label,
                Fill = brush,
                Stroke = brush,
                MarkerShape = LegendMarkerShape.Line,
                SeriesIndex = index,
                IsVisible = !_hiddenSeriesIndices.Contains(index),
                Source = source,
                ToggleAction = () => ToggleSeriesVisibility(index)
            });
        }

        _legendItemsCacheValid = true;
        return _legendItems;
    }

    protected override AutomationPeer OnCreateAutomationPeer()
    {
        return new ParallelCoordinatesChartAutomationPeer(this);
    }

    public override void Render(DrawingContext context)
    {
        base.Render(context);

        // Uses a rect at the origin, since drawing happens in local coordinates.
        Rect bounds = new Rect(Bounds.Size);

        if (bounds.Width <= 0 || bounds.Height <= 0)
        {
            return;
        }

        // The title is drawn even when there is no data or too few axes.
        if (!string.IsNullOrEmpty(Title))
        {
            DrawTitle(context, bounds);
        }

        // At least two axes are required; axisSpacing below divides by Axes.Count - 1.
        if (Axes.Count < 2 || ItemsSource is null)
        {
            return;
        }

        Rect plotBounds = GetPlotBoundsWithTitleAndLegend(bounds, out Rect legendBounds);
        // Leaves 40 px on each side and 20 px above and below for headers and min/max labels.
        // Example: plotBounds of 400x300 at (0,0) gives a plot area of (40,20,320,260).
        Rect plotArea = new Rect(
            plotBounds.X + 40,
            plotBounds.Y + 20,
            Math.Max(0, plotBounds.Width - 80),
            Math.Max(0, plotBounds.Height - 40));

        if (plotArea.Width <= 0 || plotArea.Height <= 0)
        {
            return;
        }

        // Example: a width of 320 with 5 axes gives a spacing of 80, placing the axes at x = 40,
        // 120, 200, 280 and 360.
        double axisSpacing = plotArea.Width / (Axes.Count - 1);

        Pen axisPen = PenCache.GetPen(ResolveAxisBrush(), 1, null, PenLineCap.Flat, PenLineJoin.Miter);

        for (int axisIndex = 0; axisIndex < Axes.Count; axisIndex++)
        {
            ParallelAxis axis = Axes[axisIndex];
            double x = plotArea.Left + (axisIndex * axisSpacing);

            context.DrawLine(
                axisPen,
                new Point(x, plotArea.Top),
                new Point(x, plotArea.Bottom));

            // Draw Labels
            Typeface typeface = CachedBoldTypeface;
            // A missing header falls back to a zero-based name such as "Axis 0".
            var headerText = axis.Header ?? $"Axis {axisIndex}";
            FormattedText header = FormattedTextCache.GetFormattedText(
                headerText,                
                12,
                ResolveAxisBrush(),
                typeface);

            // The header is centered horizontally under its axis, 5 px below the plot area.
            context.DrawText(header, new Point(x - (header.Width / 2), plotArea.Bottom + 5));

            // Min/Max labels
            FormattedText min = FormattedTextCache.GetFormattedText(
                axis.Minimum.ToString("F0"),
                10,
                ResolveAxisBrush(),
                typeface);

            // The min and max labels use the F0 format, so 2.6 shows as "3". The min label sits
            // just above the plot bottom, and the max label 15 px above the top.
            context.DrawText(min, new Point(x - (min.Width / 2), plotArea.Bottom - min.Height - 2));

            FormattedText max = FormattedTextCache.GetFormattedText(
                axis.Maximum.ToString("F0"),
                10,
                ResolveAxisBrush(),
                typeface);

            context.DrawText(max, new Point(x - (max.Width / 2), plotArea.Top - 15));
        }

        // Only this much of the width is shown; at an AnimationProgress of 0.5 and a width of 320,
        // lines are visible for 160 px from the left.
        double revealWidth = plotArea.Width * AnimationProgress;

        // The clip extends 20 px above and below the plot, so curves and thick strokes near the
        // edges are not cut at the axis ends.
        using (context.PushClip(new Rect(
            plotArea.Left,
            plotArea.Top - 20,
            revealWidth,
            plotArea.Height + 40)))
        {
            // Incremented for every item, including hidden and invalid ones, so it matches the
            // legend's SeriesIndex.
            int seriesIndex = 0;
            bool useFastPolylines = CurveTension <= 0 &&
                                    ItemsSource is ICollection { Count: > LargeDatasetThreshold };

            foreach (object item in ItemsSource)
            {
                if (_hiddenSeriesIndices.Contains(seriesIndex))
                {
                    seriesIndex++;
                    continue;
                }

                // PointBuffer is reused for every item, so it must be cleared before a new line's
                // points are added.
                PointBuffer.Clear();
                List<Point> points = PointBuffer;

                bool isValid = true;
                // Rebuilds the getters only when this item's type differs from the last one, or
                // when the axis count changed.
                EnsureCompiledValueGetters(item);

                for (int axisIndex = 0; axisIndex < Axes.Count; axisIndex++)
                {
                    ParallelAxis axis = Axes[axisIndex];
                    double val = GetValue(item, axis.ValuePath, axisIndex);

                    // A NaN on any axis drops the whole line rather than drawing a partial one.
                    if (double.IsNaN(val))
                    {
                        isValid = false;
                        break;
                    }

                    // Normalize
                    double range = axis.Maximum - axis.Minimum;

                    // A zero range would divide by zero; with the range forced to 1, a value equal
                    // to Minimum maps to the bottom.
                    if (range == 0)
                    {
                        range = 1;
                    }

                    // Example: a Minimum of 0, a Maximum of 200 and a value of 50 give t = 0.25,
                    // and with a height of 260 the point sits 65 px above the bottom. Values
                    // outside the range give a t outside 0..1 and land beyond the plot edges.
                    double t = (val - axis.Minimum) / range;

                    double y = plotArea.Bottom - (t * plotArea.Height);
                    double x = plotArea.Left + (axisIndex * axisSpacing);

                    points.Add(new Point(x, y));
                }

                // When isValid holds, points has one entry per axis, which the earlier check makes
                // at least two.
                if (isValid && points.Count >= 2)
                {
                    IBrush brush = ResolveLineBrush(item, seriesIndex);

                    // Solid brushes are swapped for a cached 0.7-opacity copy; other brush kinds
                    // are used as they are.
                    if (brush is ISolidColorBrush scb)
                    {
                        brush = SolidBrushCache.GetBrushWithOpacity(scb, 0.7);
                    }

                    Pen linePen = PenCache.GetPen(brush, StrokeThickness, null, PenLineCap.Flat, PenLineJoin.Miter);

                    // The fast path draws independent segments, so consecutive segments get no
                    // line joins.
                    if (useFastPolylines)
                    {
                        for (int pointIndex = 1; pointIndex < points.Count; pointIndex++)
                        {
                            context.DrawLine(linePen, points[pointIndex - 1], points[pointIndex]);
                        }
                    }
                    else
                    {
                        StreamGeometry geometry = new StreamGeometry();
                        using (StreamGeometryContext ctx = geometry.Open())
                        {
                            // false means the figure is not filled; with EndFigure(false) and a
                            // null fill in DrawGeometry, the path stays an open stroke.
                            ctx.BeginFigure(points[0], false);

                            if (CurveTension > 0)
                            {
                                DrawCurve(ctx, points);
                            }
                            else
                            {
                                for (int pointIndex = 1; pointIndex < points.Count; pointIndex++)
                                {
                                    ctx.LineTo(points[pointIndex], isStroked: true);
                                }
                            }

                            ctx.EndFigure(false);
                        }

                        context.DrawGeometry(null, linePen, geometry);
                    }
                }

                seriesIndex++;
            }
        }

        // Drawn after the using block ends, so the legend is not affected by the reveal clip.
        if (legendBounds.Width > 0 && legendBounds.Height > 0)
        {
            DrawLegendContent(context, legendBounds);
        }
    }

    protected override void DrawTitle(DrawingContext context, Rect bounds)
    {
        Typeface typeface = CachedBoldTypeface;
        FormattedText text = FormattedTextCache.GetFormattedText(
            Title!,
            14,
            ResolveAxisBrush(),
            typeface);

        // Centers the title horizontally, 5 px from the top; Render calls this only when Title is
        // non-empty, which justifies the null-forgiving operator.
        context.DrawText(text, new Point((bounds.Width - text.Width) / 2, 5));
    }

    private void InvalidateCompiledValueGetters()
    {
        // Clearing the type alone is enough to make the next EnsureCompiledValueGetters call
        // rebuild.
        _compiledItemsType = null;
        _compiledAxisValueGetters = Array.Empty<Func<object, double>>();
    }

    private void EnsureCompiledValueGetters(object? item)
    {
        // Null items leave the existing cache untouched; GetValue returns NaN for them anyway.
        if (item is null)
        {
            return;
        }

        Type itemType = item.GetType();
        if (_compiledItemsType == itemType && _compiledAxisValueGetters.Length == Axes.Count)
        {
            return;
        }

        _compiledItemsType = itemType;
        _compiledAxisValueGetters = new Func<object, double>[Axes.Count];

        for (int i = 0; i < Axes.Count; i++)
        {
            // A null ValuePath is passed as an empty string; GetValue still returns NaN for empty
            // paths before it looks up a getter.
            _compiledAxisValueGetters[i] = PropertyAccessor.CreateGetter<double>(
                itemType,
                Axes[i].ValuePath ?? string.Empty);
        }
    }

    /// <summary>
    /// Returns NaN when a value cannot be read, and Render treats that as "skip this line". It uses
    /// the compiled getter for axisIndex when one exists, with NaN as the default on failure.
    /// Otherwise it reads the property by path and widens the known numeric types.
    /// </summary>
    private double GetValue(object? item, string? path, int axisIndex)
    {
        if (item is null)
        {
            return double.NaN;
        }

        if (string.IsNullOrEmpty(path))
        {
            return double.NaN;
        }

        Func<object, double>? compiled = axisIndex >= 0 && axisIndex < _compiledAxisValueGetters.Length
            ? _compiledAxisValueGetters[axisIndex]
            : null;

        if (compiled is not null)
        {
            return PropertyAccessor.InvokeOrDefault<double>(
                compiled,
                item,
                "reading parallel coordinates value from '" + item.GetType().Name + "'",
                double.NaN);
        }

        object? raw = PropertyAccessor.GetPropertyValue<object>(item, path);
        if (raw is null)
        {
            return double.NaN;
        }

        // Common numeric types are widened directly; anything else, such as a string, goes to
        // ConvertToDouble.
        return raw switch
        {
            double d => d,
            int i => i,
            float f => f,
            decimal dec => (double)dec,
            long l => l,
            short s => s,
            byte b => b,
            _ => ConvertToDouble(raw)
        };
    }

    /// <summary>
    /// Converts raw data values to double, returning NaN when the conversion fails.
    /// </summary>
    private static double ConvertToDouble(object raw)
    {
        // The message string describes the context of the conversion; NaN is the value returned
        // when conversion fails.
        return PropertyAccessor.ConvertToDoubleOrDefault(
            raw,
            "converting parallel coordinates value from '" + raw.GetType().Name + "'",
            double.NaN);
    }

    /// <summary>
    /// Adds one cubic Bezier per pair of neighboring points, taking its control points from the
    /// neighbors on both sides. At the ends, the missing neighbor is replaced by the endpoint
    /// itself.
    /// </summary>
    private void DrawCurve(
        StreamGeometryContext ctx,
        IReadOnlyList<Point> points)
    {
        // Tension is clamped to 0..1 and halved. Example: CurveTension 0.5 gives 0.25, and the
        // points (0,100), (80,50), (160,100) give a first segment with cp1 = (20, 87.5) and cp2 =
        // (40, 50).
        double tension = Math.Clamp(CurveTension, 0.0, 1.0) * 0.5;

        for (int i = 0; i < points.Count - 1; i++)
        {
            Point p0 = i > 0 ? points[i - 1] : points[i];
            Point p1 = points[i];
            Point p2 = points[i + 1];
            Point p3 = i < points.Count - 2 ? points[i + 2] : points[i + 1];

            Point cp1 = new Point(p1.X + ((p2.X - p0.X) * tension), p1.Y + ((p2.Y - p0.Y) * tension));
            Point cp2 = new Point(p2.X - ((p3.X - p1.X) * tension), p2.Y - ((p3.Y - p1.Y) * tension));

            ctx.CubicBezierTo(cp1, cp2, p2, isStroked: true);
        }
    }

    private IBrush ResolveLineBrush(
        object? item,
        int seriesIndex)
    {
        // The series palette brush is the fallback whenever BrushPath is blank or its value is not
        // usable.
        IBrush fallback = GetSeriesBrush(seriesIndex);

        if (item is null ||
            string.IsNullOrWhiteSpace(BrushPath))
        {
            return fallback;
        }

        object? resolved = PropertyAccessor.GetPropertyValue<object>(item, BrushPath);

        // An IBrush value is used directly, a non-blank string is parsed as a brush name or color,
        // and any other value falls back.
        return resolved switch
        {
            IBrush brush => brush,
            string brushName when !string.IsNullOrWhiteSpace(brushName) =>
                TryParseBrush(brushName) ?? fallback,
            _ => fallback
        };
    }

    /// <summary>
    /// Only FormatException is caught; a null return makes ResolveLineBrush use the fallback.
    /// </summary>
    private static IBrush? TryParseBrush(string input)
    {
        try
        {
            return Brush.Parse(input);
        }
        catch (FormatException)
        {
            return null;
        }
    }

    private IBrush ResolveAxisBrush()
    {
        // One brush serves axes, titles and legend text, chosen by IsDarkMode.
        return IsDarkMode() ? Brushes.LightGray : Brushes.Black;
    }

    /// <summary>
    /// Measures with the same constants and wrapping rule as DrawLegendContent, so the two must
    /// change together. Side legends are capped at 220 px wide with one row per item. Top and
    /// bottom legends wrap items into rows.
    /// </summary>
    protected override Size MeasureLegendContent(Size availableSize)
    {
        List<ChartLegendItem> items = EnsureLegendItems();
        if (items.Count == 0)
        {
            return default;
        }

        Typeface typeface = CachedTypeface;
        IBrush textBrush = ResolveAxisBrush();
        double availableWidth = LegendPosition is LegendPosition.Left or LegendPosition.Right
            ? Math.Min(220, availableSize.Width)
            : availableSize.Width;
        double maxWidth = Math.Max(0, availableWidth);
        if (maxWidth <= 0)
        {
            return default;
        }

        const double markerWidth = 18;
        const double rowHeight = 18;
        const double gap = 6;
        const double itemSpacing = 18;

        if (LegendPosition is LegendPosition.Left or LegendPosition.Right)
        {
            double maxItemWidth = 0;
            foreach (ChartLegendItem item in items)
            {
                FormattedText text = FormattedTextCache.GetFormattedText(item.Text ?? string.Empty, 11, textBrush, typeface);
                maxItemWidth = Math.Max(maxItemWidth, markerWidth + gap + text.Width);
            }

            return new Size(Math.Min(maxWidth, maxItemWidth), Math.Min(availableSize.Height, items.Count * rowHeight));
        }

        double rowWidth = 0;
        double maxRowWidth = 0;
        int rowCount = 1;
        foreach (ChartLegendItem item in items)
        {
            FormattedText text = FormattedTextCache.GetFormattedText(item.Text ?? string.Empty, 11, textBrush, typeface);
            double itemWidth = markerWidth + gap + text.Width;
            double spacing = rowWidth > 0 ? itemSpacing : 0;

            // An item wraps only when the row already holds something, so an item wider than
            // maxWidth still takes a row alone. Example: with maxWidth 200 and three items 80
            // wide, the first two give 80 + 18 + 80 = 178, the third wraps, and the result is
            // (178, 36).
            if (rowWidth > 0 && rowWidth + spacing + itemWidth > maxWidth)
            {
                maxRowWidth = Math.Max(maxRowWidth, rowWidth);
                rowWidth = itemWidth;
                rowCount++;
            }
            else
            {
                rowWidth += itemWidth + spacing;
            }
        }

        maxRowWidth = Math.Max(maxRowWidth, rowWidth);
        return new Size(Math.Min(maxWidth, maxRowWidth), Math.Min(availableSize.Height, rowCount * rowHeight));
    }

    /// <summary>
    /// Draws each item as a short line marker plus a label and registers a hit region with the
    /// item's SeriesIndex. Top and bottom layouts wrap exactly as MeasureLegendContent predicts.
    /// </summary>
    protected override void DrawLegendContent(DrawingContext context, Rect legendBounds)
    {
        List<ChartLegendItem> items = EnsureLegendItems();
        if (items.Count == 0 || legendBounds.Width <= 0 || legendBounds.Height <= 0)
        {
            return;
        }

        Typeface typeface = CachedTypeface;
        IBrush textBrush = ResolveAxisBrush();
        const double markerWidth = 18;
        const double rowHeight = 18;
        const double gap = 6;
        const double itemSpacing = 18;

        if (LegendPosition is LegendPosition.Left or LegendPosition.Right)
        {
            double y = legendBounds.Y;
            for (int i = 0; i < items.Count; i++)
            {
                ChartLegendItem item = items[i];
                FormattedText label = FormattedTextCache.GetFormattedText(item.Text ?? string.Empty, 11, textBrush, typeface);
                // Fill is set by EnsureLegendItems; the palette brush covers items whose Fill is
                // null.
                IBrush lineBrush = item.Fill ?? GetSeriesBrush(item.SeriesIndex);
                double lineY = y + (rowHeight / 2);
                var itemBounds = new Rect(legendBounds.X, y, markerWidth + gap + label.Width, rowHeight);
                AddLegendHitRegion(itemBounds, item, item.SeriesIndex);
                IBrush effectiveLineBrush = lineBrush;
                FormattedText effectiveLabel = label;

                // Hidden series stay listed but dimmed: a solid marker brush at 0.5 opacity and a
                // half-opacity label brush.
                if (!item.IsVisible)
                {
                    if (lineBrush is ISolidColorBrush)
                    {
                        effectiveLineBrush = SolidBrushCache.GetBrushWithOpacity(lineBrush, 0.5);
                    }

                    effectiveLabel = FormattedTextCache.GetFormattedText(
                        item.Text ?? string.Empty,
                        11,
                        SolidBrushCache.GetBrushOrFallback(textBrush, 0.5, Colors.Black),
                        typeface);
                }

                Pen linePen = PenCache.GetPen(effectiveLineBrush, StrokeThickness, null, PenLineCap.Flat, PenLineJoin.Miter);
                context.DrawLine(linePen, new Point(legendBounds.X, lineY), new Point(legendBounds.X + markerWidth, lineY));
                context.DrawText(effectiveLabel, new Point(legendBounds.X + markerWidth + gap, y));
                y += rowHeight;
            }

            return;
        }

        double x = legendBounds.X;
        double rowY = legendBounds.Y;
        for (int i = 0; i < items.Count; i++)
        {
            ChartLegendItem item = items[i];
            FormattedText label = FormattedTextCache.GetFormattedText(item.Text ?? string.Empty, 11, textBrush, typeface);
            double itemWidth = markerWidth + gap + label.Width;
            double spacing = x > legendBounds.X ? itemSpacing : 0;

            // Wraps only when the item is not first in its row, which matches the measuring rule.
            if (x > legendBounds.X && x + spacing + itemWidth > legendBounds.Right)
            {
                x = legendBounds.X;
                rowY += rowHeight;
                spacing = 0;
            }

            x += spacing;
            AddLegendHitRegion(new Rect(x, rowY, itemWidth, rowHeight), item, item.SeriesIndex);
            IBrush lineBrush = item.Fill ?? GetSeriesBrush(item.SeriesIndex);
            IBrush effectiveLineBrush = lineBrush;
            FormattedText effectiveLabel = label;

            if (!item.IsVisible)
            {
                if (lineBrush is ISolidColorBrush)
                {
                    effectiveLineBrush = SolidBrushCache.GetBrushWithOpacity(lineBrush, 0.5);
                }

                effectiveLabel = FormattedTextCache.GetFormattedText(
                    item.Text ?? string.Empty,
                    11,
                    SolidBrushCache.GetBrushOrFallback(textBrush, 0.5, Colors.Black),
                    typeface);
            }

            Pen linePen = PenCache.GetPen(effectiveLineBrush, StrokeThickness, null, PenLineCap.Flat, PenLineJoin.Miter);
            double lineY = rowY + (rowHeight / 2);
            context.DrawLine(linePen, new Point(x, lineY), new Point(x + markerWidth, lineY));
            context.DrawText(effectiveLabel, new Point(x + markerWidth + gap, rowY));
            x += itemWidth;
        }
    }

    private void ToggleSeriesVisibility(int index)
    {
        // HashSet.Add returns false when the index is already present, so a second toggle removes
        // it and shows the series again.
        if (!_hiddenSeriesIndices.Add(index))
        {
            _hiddenSeriesIndices.Remove(index);
        }

        InvalidateLegendItems();
        ReplayAnimation();
    }

    protected override void InvalidateLegendItems()
    {
        base.InvalidateLegendItems();
        // Also runs the base invalidation, then marks the local cache stale so the next
        // EnsureLegendItems rebuilds it.
        _legendItemsCacheValid = false;
    }

    /// <summary>
    /// Yields one tuple per ItemsSource entry, null entries included, with positional indices. A
    /// blank or missing label becomes a one-based name, so index 0 is labeled "Series 1".
    /// </summary>
    private List<(int Index, object Source, string Label)> CollectSeriesSources()
    {
        if (ItemsSource is null)
        {
            return new List<(int, object, string)>();
        }

        var buffer = new List<(int Index, object Source, string Label)>();
        int index = 0;

        foreach (object item in ItemsSource)
        {
            string? label = null;
            if (item is not null && !string.IsNullOrWhiteSpace(LegendLabelPath))
            {
                label = PropertyAccessor.GetPropertyValue<string>(item, LegendLabelPath);
            }

            buffer.Add((index, item, string.IsNullOrWhiteSpace(label) ? $"Series {index + 1}" : label));
            index++;
        }

        return buffer;
    }
}

/// <summary>
/// Exposes the chart to automation as a custom control whose class name is the chart type's name.
/// </summary>
internal sealed class ParallelCoordinatesChartAutomationPeer : ChartAutomationPeer
{
    internal ParallelCoordinatesChartAutomationPeer(ParallelCoordinatesChart owner)
        : base(owner)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Custom;
    }

    protected override string GetClassNameCore()
    {
        return nameof(ParallelCoordinatesChart);
    }
}
