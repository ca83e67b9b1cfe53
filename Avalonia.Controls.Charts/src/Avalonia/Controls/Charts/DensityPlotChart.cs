/*
 * Draws a kernel density estimate of numeric items as a curve, with an optional filled area, grid
 * lines, axis labels and an optional title. EnumerateNumericValues collects values from
 * ItemsSource, either as boxed numbers or through ValuePath. RebuildDensity turns them into a
 * cached list of (value, density) samples, one per pixel column of the plot and at least 100.
 * Property handlers and collection events only mark the cache dirty. Render rebuilds it lazily
 * when it is dirty or the control size changes, then maps the samples to points scaled by the
 * animation progress. Up to DirectKdeLimit values use an exact Gaussian sum; larger inputs use a
 * binned approximation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Controls;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

public class DensityPlotChart : ChartBase
{
    /// <summary>
    /// Items may be boxed numbers or objects read through ValuePath; an object that is not a boxed
    /// number is skipped when ValuePath is empty.
    /// </summary>
    public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
        AvaloniaProperty.Register<DensityPlotChart, IEnumerable?>(nameof(ItemsSource));

    public static readonly StyledProperty<string?> ValuePathProperty =
        AvaloniaProperty.Register<DensityPlotChart, string?>(nameof(ValuePath));

    /// <summary>
    /// Negative or non-finite values also fall back to the estimated bandwidth in RebuildDensity.
    /// </summary>
    public static readonly StyledProperty<double> BandwidthProperty =
        AvaloniaProperty.Register<DensityPlotChart, double>(nameof(Bandwidth), 0); // 0 = auto (Scott's rule)

    /// <summary>
    /// Multiplies the alpha of the stroke color to get the area fill alpha; for example, alpha 200
    /// with 0.5 gives 100.
    /// </summary>
    public static readonly StyledProperty<double> FillOpacityProperty =
        AvaloniaProperty.Register<DensityPlotChart, double>(
            nameof(FillOpacity),
            0.3);

    public static readonly StyledProperty<bool> ShowAreaProperty =
        AvaloniaProperty.Register<DensityPlotChart, bool>(nameof(ShowArea), true);

    public static readonly StyledProperty<bool> ShowGridLinesProperty =
        AvaloniaProperty.Register<DensityPlotChart, bool>(
            nameof(ShowGridLines),
            true);

    public static readonly StyledProperty<IBrush?> StrokeProperty =
        AvaloniaProperty.Register<DensityPlotChart, IBrush?>(nameof(Stroke));

    /// <summary>
    /// True when the cached KDE geometry needs to be rebuilt (data, bandwidth, or bounds changed).
    /// </summary>
    private bool _densityDirty = true;

    /// <summary>
    /// KDE samples in ascending value order, one per grid column; null when fewer than two usable
    /// values exist.
    /// </summary>
    private List<(double Value, double Density)>? _geometry;
    /// <summary>
    /// Largest finite density in the cache, replaced by 1 when it is zero so Render can divide by
    /// it.
    /// </summary>
    private double _geometryMaxDensity;
    /// <summary>
    /// Padded value range of the cached samples, reused by Render for the x-axis labels.
    /// </summary>
    private double _geometryMin;
    private double _geometryMax;
    /// <summary>
    /// Size used for the last rebuild; the sample count depends on width, so any size change forces
    /// a rebuild.
    /// </summary>
    private Size _bufferedBounds;
    /// <summary>
    /// Runtime type that the cached ValuePath getter was built for; reset together with the getter
    /// whenever the path or the items change.
    /// </summary>
    private Type? _cachedValuePathType;
    private Func<object, double>? _cachedValuePathAccessor;

    static DensityPlotChart()
    {
        AffectsRender<DensityPlotChart>(
            ItemsSourceProperty,
            ValuePathProperty,
            BandwidthProperty,
            FillOpacityProperty,
            ShowAreaProperty,
            ShowGridLinesProperty,
            StrokeProperty);

        // A new source needs its change subscription moved and a full rebuild, so the work is
        // routed through OnItemsSourceChanged.
        ItemsSourceProperty.Changed.AddClassHandler<DensityPlotChart>((x, e) =>
        {
            x.OnItemsSourceChanged(e);
        });

        // The cached getter was built for the old path, so it must be dropped as well as the
        // geometry.
        ValuePathProperty.Changed.AddClassHandler<DensityPlotChart>((x, _) =>
        {
            x.InvalidateValueCache(clearReflectionPath: true);
            x._densityDirty = true;
        });

        // Bandwidth does not affect value reading, so only the geometry is marked for rebuild.
        BandwidthProperty.Changed.AddClassHandler<DensityPlotChart>((x, _) =>
        {
            x._densityDirty = true;
        });
    }

    private void OnItemsSourceChanged(AvaloniaPropertyChangedEventArgs e)
    {
        // Passes the old and new sources to the base subscription helper with OnItemsChanged as
        // the handler.
        UpdateCollectionChangedSubscription(e.OldValue, e.NewValue, OnItemsChanged);

        InvalidateValueCache(clearReflectionPath: true);
        _densityDirty = true;
        ReplayAnimation();
    }

    /// <summary>
    /// A collection change raises no styled property change, so this handler calls InvalidateVisual
    /// itself to get a redraw.
    /// </summary>
    private void OnItemsChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        InvalidateValueCache(clearReflectionPath: true);
        _densityDirty = true;
        ReplayAnimation();
        InvalidateVisual();
    }

    /// <summary>
    /// Marks the density geometry for rebuild and optionally drops the cached value accessor.
    /// Pass <c>clearReflectionPath = true</c> when the property accessor may change.
    /// </summary>
    private void InvalidateValueCache(bool clearReflectionPath = false)
    {
        _densityDirty = true;
        if (clearReflectionPath)
        {
            _cachedValuePathType = null;
            _cachedValuePathAccessor = null;
        }
    }

    protected override void OnLiveCollectionSubscriptionsAttached()
    {
        base.OnLiveCollectionSubscriptionsAttached();

        // Passes null as the old source so that only the current ItemsSource is subscribed; the
        // cache is then marked dirty so the next render reflects its current contents.
        UpdateCollectionChangedSubscription(null, ItemsSource, OnItemsChanged);
        InvalidateValueCache(clearReflectionPath: true);
        _densityDirty = true;
        InvalidateVisual();
    }

    protected override void OnLiveCollectionSubscriptionsDetached()
    {
        // Unsubscribes from the current source before the base class detaches.
        UpdateCollectionChangedSubscription(ItemsSource, null, OnItemsChanged);
        base.OnLiveCollectionSubscriptionsDetached();
    }

    protected override AutomationPeer OnCreateAutomationPeer()
        => new global::DensityPlotChartAutomationPeer(this);

    public IEnumerable? ItemsSource
    {
        get => GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public string? ValuePath
    {
        get => GetValue(ValuePathProperty);
        set => SetValue(ValuePathProperty, value);
    }

    public double Bandwidth
    {
        get => GetValue(BandwidthProperty);
        set => SetValue(BandwidthProperty, value);
    }

    public double FillOpacity
    {
        get => GetValue(FillOpacityProperty);
        set => SetValue(FillOpacityProperty, value);
    }

    public bool ShowArea
    {
        get => GetValue(ShowAreaProperty);
        set => SetValue(ShowAreaProperty, value);
    }

    public bool ShowGridLines
    {
        get => GetValue(ShowGridLinesProperty);
        set => SetValue(ShowGridLinesProperty, value);
    }

    public IBrush? Stroke
    {
        get => GetValue(StrokeProperty);
        set => SetValue(StrokeProperty, value);
    }

    public override void Render(DrawingContext context)
    {
        base.Render(context);

        // Uses local coordinates so that drawing starts at the control's own origin.
        var bounds = new Rect(Bounds.Size);
        if (bounds.Width <= 0 || bounds.Height <= 0)
            return;

        if (!string.IsNullOrEmpty(Title))
            DrawTitle(context, bounds);

        // Stale hit regions are dropped before any early return, so an empty chart leaves nothing
        // clickable.
        HitRegions.Clear();
        if (ItemsSource == null)
            return;

        // Rebuild KDE geometry only when data, bandwidth, or plot bounds changed.
        if (_densityDirty || bounds.Size != _bufferedBounds || _geometry == null)
        {
            RebuildDensity(bounds.Size);
            _densityDirty = false;
            _bufferedBounds = bounds.Size;
        }

        // Fewer than two samples cannot form a line, and the x mapping below divides by Count - 1.
        if (_geometry == null || _geometry.Count < 2)
            return;

        var topOffset = MeasureTitleHeight();
        // Margins are 50 px left, 20 px right, 10 px below the title and 40 px at the bottom for
        // labels; for a 400x300 control with a 20 px title this gives a 330x230 rect at (50, 30).
        var plotBounds = new Rect(50, topOffset + 10, bounds.Width - 70, bounds.Height - topOffset - 50);

        var minVal = _geometryMin;
        var maxVal = _geometryMax;
        var maxDensity = _geometryMaxDensity;

        if (ShowGridLines)
            DrawGridLines(context, plotBounds);

        // Apply the grow-up animation by scaling the cached densities at draw time.
        // Geometry stays cached across animation ticks.
        var anim = EasedProgress;

        PointBuffer.Clear();
        var points = PointBuffer;
        for (int i = 0; i < _geometry.Count; i++)
        {
            // Spreads the samples evenly so that the first sits on the left edge and the last on
            // the right edge.
            var x = plotBounds.Left + i / (double)(_geometry.Count - 1) * plotBounds.Width;
            var animDensity = _geometry[i].Density * anim;
            // At full progress the peak density reaches the top of the plot; at progress 0 every
            // point lies on the baseline.
            var y = plotBounds.Bottom - animDensity / maxDensity * plotBounds.Height;
            points.Add(new Point(x, y));
        }

        // Without an explicit Stroke, the color of the first series is used.
        var strokeColor = SolidBrushCache.GetEffectiveColor(Stroke ?? GetSeriesBrush(0), GetSeriesColor(0));

        if (ShowArea && points.Count > 0)
        {
            var geometry = new StreamGeometry();
            using (var sgc = geometry.Open())
            {
                // Closed figure: down to the baseline under the first point, along the curve, then
                // back to the baseline under the last point.
                sgc.BeginFigure(new Point(points[0].X, plotBounds.Bottom), true);
                foreach (var point in points)
                    sgc.LineTo(point);
                sgc.LineTo(new Point(points[^1].X, plotBounds.Bottom));
                sgc.EndFigure(true);
            }

            // The fill keeps the stroke's RGB and uses the alpha scaled by FillOpacity.
            var fillColor = Color.FromArgb(ComputeFillAlpha(strokeColor, FillOpacity), strokeColor.R, strokeColor.G, strokeColor.B);
            context.DrawGeometry(
                SolidBrushCache.GetSolidBrush(fillColor, 1),
                null,
                geometry);
        }

        HitRegions.Clear();
        if (points.Count > 1)
        {
            var path = PenCache.GetPen(SolidBrushCache.GetSolidBrush(strokeColor, 1), 2, null, PenLineCap.Flat, PenLineJoin.Miter);

            for (int i = 0; i < points.Count; i++)
            {
                var point = points[i];

                // Each segment joins the previous sample to this one, so the first point only
                // starts the line.
                if (i > 0)
                    context.DrawLine(path, points[i - 1], point);

                // Add hit regions at sampled intervals
                if (i % 5 == 0 || i == points.Count - 1)
                {
                    if (IsInteractive())
                        HitRegions.Add(new DataPointHitRegion(
                            new Rect(point.X - 5, point.Y - 5, 10, 10),
                            this, i, _geometry![i].Value.ToString("F2"), _geometry[i].Density, null, null));
                }
            }
        }

        DrawAxisLabels(context, plotBounds, minVal, maxVal);
    }

    private void RebuildDensity(Size canvasSize)
    {
        var values = EnumerateNumericValues();

        // With fewer than two values the cache is cleared, and Render then draws only the title.
        if (values.Count < 2)
        {
            _geometry = null;
            return;
        }

        var minVal = values[0];
        var maxVal = values[0];

        for (int i = 1; i < values.Count; i++)
        {
            var v = values[i];
            if (v < minVal) minVal = v;
            if (v > maxVal) maxVal = v;
        }

        // Pads 10% on each side; when all values are equal the range counts as 1, so values all
        // equal to 5 give 4.9 to 5.1.
        var range = maxVal - minVal;
        if (range <= 0) range = 1;
        minVal -= range * 0.1;
        maxVal += range * 0.1;
        range = maxVal - minVal;

        // Kernel density estimation (Gaussian kernel)
        var bandwidth = double.IsFinite(Bandwidth) && Bandwidth > 0
            ? Bandwidth
            : CalculateBandwidth(values);
        // Scott's rule yields 0 when all values are equal, so range / 20 is tried next; with a
        // padded range of 0.2 the bandwidth is 0.01. The value 1 is the last resort.
        if (!double.IsFinite(bandwidth) || bandwidth <= 0) bandwidth = range / 20.0;
        if (!double.IsFinite(bandwidth) || bandwidth <= 0) bandwidth = 1;

        // Matches the plot width that Render uses (canvas minus 70 px), giving about one sample
        // per pixel column and at least 100.
        var plotWidth = (int)Math.Max(100, canvasSize.Width - 70);
        _geometry = ComputeKde(values, minVal, maxVal, bandwidth, plotWidth);

        // Non-finite densities are skipped so that they cannot become the scaling maximum.
        var maxDensity = 0.0;
        for (int i = 0; i < _geometry.Count; i++)
        {
            var d = _geometry[i].Density;
            if (!double.IsFinite(d)) continue;
            if (d > maxDensity) maxDensity = d;
        }

        _geometryMaxDensity = maxDensity <= 0 ? 1 : maxDensity;
        _geometryMin = minVal;
        _geometryMax = maxVal;
    }

    /// <summary>
    /// Draws five horizontal lines at quarter heights and six vertical lines at fifths, aligned
    /// with the x-axis labels.
    /// </summary>
    private void DrawGridLines(DrawingContext context, Rect plotBounds)
    {
        var gridPen = PenCache.GetPen(SolidBrushCache.GetSolidBrush(Color.FromArgb(40, 128, 128, 128), 1), 1, null, PenLineCap.Flat, PenLineJoin.Miter);

        // Horizontal grid lines
        for (int i = 0; i <= 4; i++)
        {
            var y = plotBounds.Top + i / 4.0 * plotBounds.Height;
            context.DrawLine(gridPen, new Point(plotBounds.Left, y), new Point(plotBounds.Right, y));
        }

        // Vertical grid lines
        for (int i = 0; i <= 5; i++)
        {
            var x = plotBounds.Left + i / 5.0 * plotBounds.Width;
            context.DrawLine(gridPen, new Point(x, plotBounds.Top), new Point(x, plotBounds.Bottom));
        }
    }

    /// <summary>
    /// Draws six x labels spaced evenly from the padded min to max in N1 format and centered under
    /// each tick, plus one rotated y label.
    /// </summary>
    private void DrawAxisLabels(DrawingContext context, Rect plotBounds, double minVal, double maxVal)
    {
        var typeface = CachedTypeface;
        var labelForeground = GetEffectiveLabelForeground();

        // X-axis labels (values)
        for (int i = 0; i <= 5; i++)
        {
            var x = plotBounds.Left + i / 5.0 * plotBounds.Width;
            var value = minVal + i / 5.0 * (maxVal - minVal);

            var text = FormattedTextCache.GetFormattedText(value.ToString("N1"), 10, labelForeground, typeface);
            context.DrawText(text, new Point(x - text.Width / 2, plotBounds.Bottom + 5));
        }

        // Y-axis label (Density)
        var yLabel = FormattedTextCache.GetFormattedText("Density", 10, labelForeground, typeface);
        // The -90 degree rotation maps the local point (-c, 5) to screen (5, c), so the label
        // reads bottom to top, 5 px from the left edge, centered on the plot's vertical middle.
        using (context.PushTransform(Matrix.CreateRotation(-Math.PI / 2)))
        {
            context.DrawText(yLabel, new Point(-(plotBounds.Top + plotBounds.Height / 2 + yLabel.Width / 2), 5));
        }
    }

    /// <summary>
    /// Bold 16 pt title, centered horizontally and 5 px from the top.
    /// </summary>
    protected override void DrawTitle(DrawingContext context, Rect bounds)
    {
        var typeface = CachedBoldTypeface;

        var text = FormattedTextCache.GetFormattedText(Title!, 16, GetEffectiveLabelForeground(), typeface);
        context.DrawText(text, new Point((bounds.Width - text.Width) / 2, 5));
    }

    /// <summary>
    /// Computes 1.06 * sd * n^(-1/5); for example, sd 2 with 32 values gives 1.06 * 2 * 0.5 = 1.06.
    /// </summary>
    private double CalculateBandwidth(List<double> values)
    {
        // Scott's rule
        var count = values.Count;
        var sd = CalculateStandardDeviation(values);
        return 1.06 * sd * Math.Pow(count, -0.2);
    }

    /// <summary>
    /// The product is clamped to 0 to 255 and rounded before the byte cast, so opacities above 1
    /// cannot overflow.
    /// </summary>
    internal static byte ComputeFillAlpha(Color strokeColor, double fillOpacity)
        => (byte)Math.Round(Math.Clamp(strokeColor.A * fillOpacity, 0, 255));

    /// <summary>
    /// Sample standard deviation with an n - 1 divisor; returns 0 for fewer than two values, which
    /// leads RebuildDensity to use its fallback.
    /// </summary>
    private double CalculateStandardDeviation(List<double> values)
    {
        if (values.Count < 2) return 0;

        var sum = 0.0;
        for (int i = 0; i < values.Count; i++)
            sum += values[i];

        var mean = sum / values.Count;
        var sumSquares = 0.0;
        for (int i = 0; i < values.Count; i++)
        {
            var diff = values[i] - mean;
            sumSquares += diff * diff;
        }

        return Math.Sqrt(sumSquares / (values.Count - 1));
    }

    /// <summary>
    /// Datasets at or below this size use the direct KDE sum, which avoids the binning
    /// approximation error.
    /// </summary>
    private const int DirectKdeLimit = 50_000;

    /// <summary>
    /// Cutoff (in units of the bandwidth) for the Gaussian kernel. Used to bound the binned
    /// convolution loop.
    /// </summary>
    private const double KdeKernelCutoffSigmas = 8.0;

    /// <summary>
    /// √(2π), the normalization factor of the Gaussian kernel.
    /// </summary>
    private const double KdeDensityGain = 2.5066282746310002;

    private List<(double Value, double Density)> ComputeKde(
        List<double> values, double min, double max, double bandwidth, int gridSize)
    {
        // Chooses the exact sum for small inputs and the binned approximation only above
        // DirectKdeLimit values.
        if (values.Count <= DirectKdeLimit)
            return ComputeKdeDirect(values, min, max, bandwidth, gridSize);

        return ComputeKdeBinned(values, min, max, bandwidth, gridSize);
    }

    /// <summary>
    /// O(n * gridSize). Each row sums every sample's contribution — exact Gaussian KDE.
    /// Used for small datasets where the cost is bounded.
    /// </summary>
    private List<(double Value, double Density)> ComputeKdeDirect(
        List<double> values, double min, double max, double bandwidth, int gridSize)
    {
        var list = new List<(double, double)>(Math.Max(gridSize, 0));

        // A grid of one holds a single zero sample at min; zero or negative sizes return an empty
        // list.
        if (gridSize <= 1)
        {
            if (gridSize == 1)
                list.Add((min, 0));
            return list;
        }

        var step = (max - min) / (gridSize - 1);
        // Dividing by n * h * √(2π) scales the summed kernels so that the curve's area is about 1.
        var normalizationK = 1.0 / (values.Count * bandwidth * KdeDensityGain);

        for (int i = 0; i < gridSize; i++)
        {
            var x = min + i * step;
            double density = 0;

            for (int j = 0; j < values.Count; j++)
            {
                // Every sample contributes exp(-z²/2) with z in bandwidth units; there is no
                // cutoff, so distant samples add tiny terms.
                var diff = (x - values[j]) / bandwidth;
                density += Math.Exp(-0.5 * diff * diff);
            }

            list.Add((x, density * normalizationK));
        }

        return list;
    }

    /// <summary>
    /// O(n + gridSize * kernelWindow). Discretizes the data into bins (linear
    /// interpolation between adjacent bin points), then convolves with a Gaussian kernel
    /// truncated at <see cref="KdeKernelCutoffSigmas"/> bandwidths. Total cost scales as
    /// O(n) for dataset reading + O(gridSize * kernelWindow / binWidth) for convolution,
    /// vs O(n * gridSize) for the direct sum. The bin count is 4× the pixel column count,
    /// clamped to [512, 8192].
    /// </summary>
    private List<(double Value, double Density)> ComputeKdeBinned(
        List<double> values, double min, double max, double bandwidth, int gridSize)
    {
        var list = new List<(double, double)>(Math.Max(gridSize, 0));

        if (gridSize <= 1)
        {
            if (gridSize == 1)
                list.Add((min, 0));
            return list;
        }

        var range = max - min;
        // A degenerate range cannot be binned, so the exact sum is used instead.
        if (!double.IsFinite(range) || range <= 0)
            return ComputeKdeDirect(values, min, max, bandwidth, gridSize);

        // Bins: 4× pixel columns gives ~0.25 px bin width, so the linear-interpolation
        // discretization error stays small. Capped at 8192 so the inner Exp loop stays
        // bounded.
        var bins = Math.Clamp(gridSize * 4, 512, 8192);
        var binWidth = range / (bins - 1);
        if (!double.IsFinite(binWidth) || binWidth <= 0)
            return ComputeKdeDirect(values, min, max, bandwidth, gridSize);

        // Linear binning splits each value between its two neighboring bins; position 3.25 puts
        // 0.75 in bin 3 and 0.25 in bin 4. The total weight stays equal to the value count.
        var binCount = new double[bins];
        for (int s = 0; s < values.Count; s++)
        {
            var position = (values[s] - min) / binWidth;
            if (!double.IsFinite(position))
                continue;

            // Positions outside the bin span are clamped onto the end bins.
            if (position <= 0) { binCount[0]++; continue; }
            if (position >= bins - 1) { binCount[bins - 1]++; continue; }

            var lo = (int)position;
            var frac = position - lo;
            binCount[lo] += 1.0 - frac;
            binCount[lo + 1] += frac;
        }

        var stepX = range / (gridSize - 1);
        var kernelRadius = bandwidth * KdeKernelCutoffSigmas;
        var normalizationK = 1.0 / (values.Count * bandwidth * KdeDensityGain);

        for (int g = 0; g < gridSize; g++)
        {
            var x = min + g * stepX;
            // Limits the sum to bins within 8 bandwidths of x; ceiling and floor keep the window
            // inside that radius and the clamps keep it inside the array.
            var lowBin = Math.Max(0, (int)Math.Ceiling((x - kernelRadius - min) / binWidth));
            var highBin = Math.Min(bins - 1, (int)Math.Floor((x + kernelRadius - min) / binWidth));

            double density = 0;
            for (int b = lowBin; b <= highBin; b++)
            {
                var count = binCount[b];
                // Empty bins add nothing, so skipping them saves the Exp call.
                if (count <= 0)
                    continue;

                var binValue = min + b * binWidth;
                var diff = (x - binValue) / bandwidth;
                density += count * Math.Exp(-0.5 * diff * diff);
            }

            list.Add((x, density * normalizationK));
        }

        return list;
    }

    /// <summary>
    /// Reads boxed double, int, float, long and decimal directly; any other type needs ValuePath.
    /// Non-finite results are dropped.
    /// </summary>
    private List<double> EnumerateNumericValues()
    {
        var values = new List<double>();
        if (ItemsSource == null)
            return values;

        foreach (var item in ItemsSource)
        {
            double value;
            if (item is double d)
                value = d;
            else if (item is int i)
                value = i;
            else if (item is float f)
                value = f;
            else if (item is long l)
                value = l;
            else if (item is decimal m)
                value = (double)m;
            else
            {
                if (string.IsNullOrEmpty(ValuePath))
                    continue;
                // Values that cannot be read come back as NaN and are dropped by the finiteness
                // check below.
                value = ReadValue(item);
            }

            if (double.IsFinite(value))
                values.Add(value);
        }

        return values;
    }

    /// <summary>
    /// Caches one getter for the last runtime type seen; mixed item types rebuild it whenever the
    /// type changes, and a null getter falls back to GetDoubleValue.
    /// </summary>
    private double ReadValue(object? item)
    {
        if (item == null)
            return PropertyAccessor.GetDoubleValue(null, ValuePath);

        var type = item.GetType();
        if (_cachedValuePathType != type)
        {
            _cachedValuePathType = type;
            _cachedValuePathAccessor = PropertyAccessor.CreateGetter<double>(type, ValuePath ?? string.Empty);
        }

        if (_cachedValuePathAccessor == null)
            return PropertyAccessor.GetDoubleValue(item, ValuePath);

        // Passes NaN as the default, so it is filtered out by EnumerateNumericValues rather than
        // plotted.
        return PropertyAccessor.InvokeOrDefault(_cachedValuePathAccessor, item, "reading density plot value from '" + type.Name + "'", double.NaN);
    }
}
