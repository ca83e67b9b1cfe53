/*
 * Draws a one-dimensional scatter of numeric values grouped into columns by a category string read
 * from each item of ItemsSource. Changing the source, its collection or either path discards the
 * cached getters and grouped data. The next Render then calls RebuildCache, which groups finite
 * values in first-seen order, sums them, finds a padded value range and precomputes one horizontal
 * jitter offset per point. Render maps each value onto the plot height and spreads points around
 * their column centre by the stored jitter. It can also draw a mean bar and label per column, and
 * it records hit regions for interaction. Item values are read through getters built per runtime
 * type, with reflection as the fallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A strip plot (one-dimensional scatter plot) showing individual data points organized by category.
/// Useful for showing the distribution of values within categories.
/// </summary>
public class StripPlotChart : ChartBase
{
    #region Properties

    /// <summary>
    /// Defines the <see cref="ItemsSource"/> property.
    /// </summary>
    public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
        AvaloniaProperty.Register<StripPlotChart, IEnumerable?>(
            nameof(ItemsSource));

    /// <summary>
    /// Defines the <see cref="CategoryPath"/> property.
    /// </summary>
    public static readonly StyledProperty<string?> CategoryPathProperty =
        AvaloniaProperty.Register<StripPlotChart, string?>(
            nameof(CategoryPath));

    /// <summary>
    /// Defines the <see cref="ValuePath"/> property.
    /// </summary>
    public static readonly StyledProperty<string?> ValuePathProperty =
        AvaloniaProperty.Register<StripPlotChart, string?>(
            nameof(ValuePath));

    /// <summary>
    /// Defines the <see cref="PointRadius"/> property.
    /// </summary>
    public static readonly StyledProperty<double> PointRadiusProperty =
        AvaloniaProperty.Register<StripPlotChart, double>(
            nameof(PointRadius), 4.0);

    /// <summary>
    /// Defines the <see cref="JitterAmount"/> property.
    /// </summary>
    public static readonly StyledProperty<double> JitterAmountProperty =
        AvaloniaProperty.Register<StripPlotChart, double>(
            nameof(JitterAmount), 0.3);

    /// <summary>
    /// Defines the <see cref="Fill"/> property.
    /// </summary>
    public static readonly StyledProperty<IBrush?> FillProperty =
        AvaloniaProperty.Register<StripPlotChart, IBrush?>(
            nameof(Fill));

    /// <summary>
    /// Defines the <see cref="Stroke"/> property.
    /// </summary>
    public static readonly StyledProperty<IBrush?> StrokeProperty =
        AvaloniaProperty.Register<StripPlotChart, IBrush?>(
            nameof(Stroke));

    /// <summary>
    /// Defines the <see cref="StrokeThickness"/> property.
    /// </summary>
    public static readonly StyledProperty<double> StrokeThicknessProperty =
        AvaloniaProperty.Register<StripPlotChart, double>(
            nameof(StrokeThickness), 0.5);

    /// <summary>
    /// Defines the <see cref="PointOpacity"/> property.
    /// </summary>
    public static readonly StyledProperty<double> PointOpacityProperty =
        AvaloniaProperty.Register<StripPlotChart, double>(
            nameof(PointOpacity), 0.7);

    /// <summary>
    /// Defines the <see cref="ShowCategoryLabels"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> ShowCategoryLabelsProperty =
        AvaloniaProperty.Register<StripPlotChart, bool>(
            nameof(ShowCategoryLabels), true);

    /// <summary>
    /// Defines the <see cref="ShowAxes"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> ShowAxesProperty =
        AvaloniaProperty.Register<StripPlotChart, bool>(
            nameof(ShowAxes), true);

    /// <summary>
    /// Defines the <see cref="ShowMeanLine"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> ShowMeanLineProperty =
        AvaloniaProperty.Register<StripPlotChart, bool>(
            nameof(ShowMeanLine), true);

    /// <summary>
    /// Registers every styled property as affecting render, so setting any of them repaints the
    /// chart; the source and path properties also drop cached data so the repaint regroups the
    /// items.
    /// </summary>
    static StripPlotChart()
    {
        AffectsRender<StripPlotChart>(
            ItemsSourceProperty,
            CategoryPathProperty,
            ValuePathProperty,
            PointRadiusProperty,
            JitterAmountProperty,
            FillProperty,
            StrokeProperty,
            StrokeThicknessProperty,
            PointOpacityProperty,
            ShowCategoryLabelsProperty,
            ShowAxesProperty,
            ShowMeanLineProperty);

        ItemsSourceProperty.Changed.AddClassHandler<StripPlotChart>((x, e) =>
        {
            x.OnItemsSourceChanged(e);
        });

        // Either path changing means the built getters and grouped values no longer match, so both
        // are discarded.
        CategoryPathProperty.Changed.AddClassHandler<StripPlotChart>((x, _) => x.InvalidateAccessorCache());
        ValuePathProperty.Changed.AddClassHandler<StripPlotChart>((x, _) => x.InvalidateAccessorCache());
    }

    /// <summary>
    /// Gets or sets the data source for the chart.
    /// </summary>
    public IEnumerable? ItemsSource
    {
        get => GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    /// <summary>
    /// Gets or sets the property path for category values.
    /// </summary>
    public string? CategoryPath
    {
        get => GetValue(CategoryPathProperty);
        set => SetValue(CategoryPathProperty, value);
    }

    /// <summary>
    /// Gets or sets the property path for numeric values.
    /// </summary>
    public string? ValuePath
    {
        get => GetValue(ValuePathProperty);
        set => SetValue(ValuePathProperty, value);
    }

    /// <summary>
    /// Gets or sets the point radius.
    /// </summary>
    public double PointRadius
    {
        get => GetValue(PointRadiusProperty);
        set => SetValue(PointRadiusProperty, value);
    }

    /// <summary>
    /// Gets or sets the jitter amount (0-1) for horizontal spread.
    /// </summary>
    public double JitterAmount
    {
        // Multiplies the column width at draw time; each stored offset lies in [-0.5, 0.5), so 0.3
        // on a 100 px column spreads points up to 15 px either side of the centre.
        get => GetValue(JitterAmountProperty);
        set => SetValue(JitterAmountProperty, value);
    }

    /// <summary>
    /// Gets or sets the point fill brush.
    /// </summary>
    public IBrush? Fill
    {
        get => GetValue(FillProperty);
        set => SetValue(FillProperty, value);
    }

    /// <summary>
    /// Gets or sets the point stroke brush.
    /// </summary>
    public IBrush? Stroke
    {
        get => GetValue(StrokeProperty);
        set => SetValue(StrokeProperty, value);
    }

    /// <summary>
    /// Gets or sets the stroke thickness.
    /// </summary>
    public double StrokeThickness
    {
        get => GetValue(StrokeThicknessProperty);
        set => SetValue(StrokeThicknessProperty, value);
    }

    /// <summary>
    /// Gets or sets the point opacity.
    /// </summary>
    public double PointOpacity
    {
        get => GetValue(PointOpacityProperty);
        set => SetValue(PointOpacityProperty, value);
    }

    /// <summary>
    /// Gets or sets whether to show category labels.
    /// </summary>
    public bool ShowCategoryLabels
    {
        get => GetValue(ShowCategoryLabelsProperty);
        set => SetValue(ShowCategoryLabelsProperty, value);
    }

    /// <summary>
    /// Gets or sets whether to show axes.
    /// </summary>
    public bool ShowAxes
    {
        get => GetValue(ShowAxesProperty);
        set => SetValue(ShowAxesProperty, value);
    }

    /// <summary>
    /// Gets or sets whether to show mean/median indicator per category.
    /// </summary>
    public bool ShowMeanLine
    {
        get => GetValue(ShowMeanLineProperty);
        set => SetValue(ShowMeanLineProperty, value);
    }

    #endregion

    #region Private Fields

    /// <summary>
    /// The fixed seed makes the jitter sequence repeatable per control instance; the generator is
    /// kept across rebuilds, so each rebuild continues the sequence rather than restarting it.
    /// </summary>
    private readonly Random _random = new(42);
    /// <summary>
    /// Starts true so the first Render builds the cache.
    /// </summary>
    private bool _dataChanged = true;
    /// <summary>
    /// Runtime type that _getCategory and _getValue were built for; null forces them to be rebuilt
    /// on the next item read.
    /// </summary>
    private Type? _cachedDataType;
    private Func<object, string?>? _getCategory;
    private Func<object, double>? _getValue;
    /// <summary>
    /// Columns in first-seen order; null means either not yet built or no finite values were found.
    /// </summary>
    private List<StripSeries>? _categories;
    /// <summary>
    /// Padded value bounds and their span, used to map a value to a y coordinate; after any rebuild
    /// _valueRange is greater than zero.
    /// </summary>
    private double _minValue;
    private double _maxValue;
    private double _valueRange;

    #endregion

    #region Events Handling

    // Track subscribed collection
    private void OnItemsSourceChanged(AvaloniaPropertyChangedEventArgs e)
    {
        // Moves the collection-change handler from the old source to the new one, drops cached
        // data so the next Render regroups, and replays the animation.
        UpdateCollectionChangedSubscription(e.OldValue, e.NewValue, OnCollectionChanged);
        InvalidateAccessorCache();
        ReplayAnimation();
    }

    /// <summary>
    /// Any change to the collection regroups the whole source; nothing is updated incrementally.
    /// </summary>
    private void OnCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        InvalidateAccessorCache();
        ReplayAnimation();
        InvalidateVisual();
    }

    /// <summary>
    /// Clearing _cachedDataType along with the getters matters, because EnsureAccessorsCached
    /// checks only the type and would otherwise keep getters built from old paths.
    /// </summary>
    private void InvalidateAccessorCache()
    {
        _dataChanged = true;
        _cachedDataType = null;
        _getCategory = null;
        _getValue = null;
        _categories = null;
    }

    #endregion

    #region ChartBase Implementation

    /// <summary>
    /// Resubscribes to the current ItemsSource and forces a rebuild, because the handler was
    /// removed on detach and changes made meanwhile were not observed.
    /// </summary>
    protected override void OnLiveCollectionSubscriptionsAttached()
    {
        base.OnLiveCollectionSubscriptionsAttached();
        UpdateCollectionChangedSubscription(null, ItemsSource, OnCollectionChanged);
        InvalidateAccessorCache();
        ReplayAnimation();
        InvalidateVisual();
    }

    protected override void OnLiveCollectionSubscriptionsDetached()
    {
        UpdateCollectionChangedSubscription(ItemsSource, null, OnCollectionChanged);
        base.OnLiveCollectionSubscriptionsDetached();
    }

    protected override AutomationPeer OnCreateAutomationPeer()
    {
        return new StripPlotChartAutomationPeer(this);
    }

    public override void Render(DrawingContext context)
    {
        base.Render(context);

        // The title is drawn across the full control before the plot rectangle is computed and
        // snapped to whole pixels.
        var fullBounds = new Rect(Bounds.Size);
        DrawTitle(context, fullBounds);
        var plotRect = ChartLayoutHelper.SnapToPixels(GetPlotBoundsWithTitle(fullBounds));

        // Cleared before the early returns so that a missing or empty source leaves no hit regions
        // from a previous frame.
        HitRegions.Clear();
        if (ItemsSource == null)
        {
            return;
        }

        // Rebuild cache if needed
        if (_dataChanged || _categories == null)
        {
            // The rebuild happens lazily here, so several invalidations between frames cost a
            // single regroup.
            RebuildCache();
            _dataChanged = false;
        }

        // RebuildCache leaves _categories null when no item yielded a finite value.
        if (_categories == null || _categories.Count == 0)
        {
            return;
        }

        var effectiveMin = _minValue;
        var effectiveMax = _maxValue;
        var effectiveRange = _valueRange;

        // Columns share the width equally: with a 300 px plot and 3 categories each is 100 px, and
        // column 1 centres at Left + 150.
        var categoryWidth = plotRect.Width / _categories.Count;

        var strokeBrush = Stroke ?? Brushes.White;
        // A zero or negative thickness draws points without an outline.
        var strokePen = StrokeThickness > 0 ? PenCache.GetPen(strokeBrush, StrokeThickness, null, PenLineCap.Flat, PenLineJoin.Miter) : null;
        var textForeground = GetThemeAwareForeground();
        var typeface = CachedTypeface;

        // Draw axes if enabled
        if (ShowAxes)
        {
            ChartLayoutHelper.DrawYAxis(context, plotRect, effectiveMin, effectiveMax, textForeground, typeface);
        }

        HitRegions.Clear();

        // Draw each category
        for (int c = 0; c < _categories.Count; c++)
        {
            var category = _categories[c];
            var categoryName = category.CategoryName;
            List<(double Value, object Item)> values = category.Values;

            var categoryCenterX = plotRect.Left + (c + 0.5) * categoryWidth;
            var jitterMax = categoryWidth * JitterAmount;

            // Get series brush for this category
            var seriesBrush = GetSeriesBrush(c);
            // An explicit Fill applies to every column; otherwise each column uses its series
            // colour at PointOpacity.
            var pointFill = Fill ?? SolidBrushCache.GetBrushWithOpacity(seriesBrush, PointOpacity);

            // Draw points with cached jitter
            for (int i = 0; i < values.Count; i++)
            {
                var (value, item) = values[i];
                // Linear map with the padded minimum at the bottom edge: for min 8, range 24 and a
                // 240 px plot, value 20 lands 120 px above Bottom.
                var y = plotRect.Bottom - ((value - effectiveMin) / effectiveRange) * plotRect.Height;
                // JitterOffsets is parallel to Values, so index i gives this point's stored
                // offset, and points keep their positions across repaints until the cache is
                // rebuilt.
                var jitter = category.JitterOffsets[i] * jitterMax;
                var x = categoryCenterX + jitter;

                // Only the drawn radius is animated; the hit region uses the full PointRadius, so
                // a point can be hit at its final size while it is still growing.
                var animatedRadius = PointRadius * AnimationProgress;
                var center = new Point(x, y);

                context.DrawEllipse(pointFill, strokePen, center, animatedRadius, animatedRadius);

                if (IsInteractive())
                {
                    // The index passed is the point's position within its category, not within
                    // ItemsSource.
                    HitRegions.Add(new DataPointHitRegion(
                        new Rect(x - PointRadius, y - PointRadius, PointRadius * 2, PointRadius * 2),
                        this, i, categoryName, value, item));
                }
            }

            // Draw mean/median indicator
            if (ShowMeanLine && values.Count > 0)
            {
                // Sum was accumulated in RebuildCache, so the mean needs no second pass; the bar
                // spans 40% of the column width, centred on the column.
                var mean = category.Sum / values.Count;
                var meanY = plotRect.Bottom - ((mean - effectiveMin) / effectiveRange) * plotRect.Height;
                var lineWidth = categoryWidth * 0.4;

                var meanPen = PenCache.GetPen(seriesBrush, 2.0, null, PenLineCap.Flat, PenLineJoin.Miter);
                context.DrawLine(meanPen,
                    new Point(categoryCenterX - lineWidth / 2, meanY),
                    new Point(categoryCenterX + lineWidth / 2, meanY));
            }

            // Draw category label
            if (ShowCategoryLabels)
            {
                // Labels sit 5 px below the plot bottom and are centred on the column using the
                // measured text width.
                var labelText = FormattedTextCache.GetFormattedText(categoryName, 11, textForeground, typeface);
                var labelX = categoryCenterX - labelText.Width / 2;
                context.DrawText(labelText, new Point(labelX, plotRect.Bottom + 5));
            }
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// The first pass groups items by category string in first-seen order, collects each group's
    /// values and sum, and tracks the overall min and max; a second pass assigns jitter.
    /// </summary>
    private void RebuildCache()
    {
        var categoryLookup = new Dictionary<string, StripSeries>();
        var categoryOrder = new List<StripSeries>();

        bool first = true;
        double min = 0, max = 0;

        foreach (var item in ItemsSource!)
        {
            // Items whose category reads as null are pooled under a "Default" column.
            var category = GetCategoryValue(item) ?? "Default";
            var value = GetValueValue(item);

            // Non-finite values are dropped entirely, so they neither create a category nor affect
            // the sum or range.
            if (!double.IsFinite(value))
            {
                continue;
            }

            // Get or create category
            if (!categoryLookup.TryGetValue(category, out var strip))
            {
                strip = new StripSeries(category);
                categoryLookup[category] = strip;
                categoryOrder.Add(strip);
            }

            strip.Values.Add((value, item));
            strip.Sum += value;

            // Track min/max
            if (first)
            {
                // The first finite value seeds both bounds, so the initial zeros never widen the
                // range.
                min = value;
                max = value;
                first = false;
            }
            else
            {
                if (double.IsNaN(value))
                {
                    min = max = double.NaN;
                }
                else if (!double.IsNaN(min))
                {
                    if (value < min) min = value;
                    if (value > max) max = value;
                }
            }
        }

        // No finite value was seen; the range is set to 1 so any later division stays defined.
        if (first || categoryOrder.Count == 0)
        {
            _categories = null;
            _minValue = _maxValue = 0;
            _valueRange = 1;
            return;
        }

        // Add padding
        var range = max - min;
        // If every value is the same, the range is zero; it is replaced by 1 to avoid dividing by
        // zero when mapping.
        if (range <= 0) range = 1;
        // Adds 10% of the span on each side: values 10 to 30 give bounds 8 and 32 and range 24,
        // while a lone value 5 gives 4.9 to 5.1.
        var padding = range * 0.1;
        min -= padding;
        max += padding;
        range = max - min;

        // Pre-compute jitter values for each point
        foreach (var strip in categoryOrder)
        {
            var jitter = new double[strip.Values.Count];
            for (int i = 0; i < jitter.Length; i++)
            {
                // Offsets are stored unscaled, so changing JitterAmount or the control size
                // repaints without drawing new random numbers.
                jitter[i] = _random.NextDouble() - 0.5;
            }
            strip.JitterOffsets = jitter;
        }

        // The fields are assigned only after both passes have finished.
        _categories = categoryOrder;
        _minValue = min;
        _maxValue = max;
        _valueRange = range;
    }

    /// <summary>
    /// Null items skip the type cache and are read directly through the reflection-based path.
    /// </summary>
    private string? GetCategoryValue(object item)
    {
        if (item == null)
        {
            return PropertyAccessor.GetPropertyValue<string>(null, CategoryPath);
        }

        var type = item.GetType();
        // Getters are rebuilt whenever the runtime type differs from the previous item's, so a
        // source that mixes types rebuilds them at each switch.
        EnsureAccessorsCached(type);

        // Fast path: use cached lambda accessor if available
        if (_getCategory != null)
        {
            return PropertyAccessor.InvokeOrDefault(
                _getCategory,
                item,
                $"reading strip plot category from '{type.Name}'");
        }

        // Fallback to reflection-based access
        return PropertyAccessor.GetPropertyValue<string>(item, CategoryPath);
    }

    private double GetValueValue(object item)
    {
        if (item == null)
        {
            return PropertyAccessor.GetPropertyValue<double>(null, ValuePath);
        }

        var type = item.GetType();
        EnsureAccessorsCached(type);

        // Fast path: use cached lambda accessor if available
        if (_getValue != null)
        {
            return PropertyAccessor.InvokeOrDefault(
                _getValue,
                item,
                $"reading strip plot value from '{type.Name}'");
        }

        // Fallback to reflection-based access
        return PropertyAccessor.GetPropertyValue<double>(item, ValuePath);
    }

    /// <summary>
    /// Keyed only on the type and not on the paths, which is why a path change must clear
    /// _cachedDataType.
    /// </summary>
    private void EnsureAccessorsCached(Type type)
    {
        if (_cachedDataType == type)
        {
            return;
        }

        _cachedDataType = type;

        // A null path is passed as an empty string; if a getter comes back null, the callers fall
        // back to reflection.
        _getCategory = PropertyAccessor.CreateGetter<string>(type, CategoryPath ?? string.Empty);
        _getValue = PropertyAccessor.CreateGetter<double>(type, ValuePath ?? string.Empty);
    }

    #endregion

    /// <summary>
    /// One plot column: its name, the (value, item) pairs in source order, a parallel array of
    /// jitter offsets, and the running sum of the values.
    /// </summary>
    private sealed class StripSeries
    {
        private readonly string name;
        private readonly List<(double Value, object Item)> values;
        private double[] jitter;
        private double sum;

        public StripSeries(string name)
        {
            this.name = name;
            values = new List<(double Value, object Item)>();
            // Stays empty until RebuildCache assigns an array holding one offset per value.
            jitter = Array.Empty<double>();
        }

        public string CategoryName => name;

        public List<(double Value, object Item)> Values => values;

        public double[] JitterOffsets
        {
            get => jitter;
            set => jitter = value;
        }

        public double Sum
        {
            get => sum;
            set => sum = value;
        }
    }
}
