/*
 * ContourPlot turns (x, y, value) samples read from ItemsSource into a filled colour map with
 * contour lines over a plain pair of axes. Changes to the source, its collection or the three
 * paths only set a recalculation flag and drop the cached getters; the work happens lazily in
 * Render, which calls RecalculateGrid to read the points and interpolate them onto a fixed 30 by
 * 30 grid by inverse distance weighting. Render then draws each grid cell with a colour from the
 * averaged corner values and traces isolines cell by cell with marching squares. The point list,
 * bounds and grid are fields written by RecalculateGrid and read by Render, so the recalculation
 * must run before drawing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

public class ContourPlot : AxisChartBase
{
    private double[,]? _gridValues;
    private List<DataPoint>? _dataPoints;
    private double _minX, _maxX, _minY, _maxY;
    private double _minValue, _maxValue;
    /// <summary>
    /// Number of grid nodes per axis, giving 29 by 29 drawn cells; each rebuild evaluates all data
    /// points at each of the 900 nodes.
    /// </summary>
    private const int GridResolution = 30;

    /// <summary>
    /// Every listed property triggers a redraw, but only ItemsSource and the three paths also mark
    /// the grid for rebuilding; ContourLevels, ShowFill and ShowLines reuse the existing grid.
    /// </summary>
    static ContourPlot()
    {
        AffectsRender<ContourPlot>(ItemsSourceProperty, XPathProperty, YPathProperty, ValuePathProperty,
            ContourLevelsProperty, ShowFillProperty, ShowLinesProperty);

        ItemsSourceProperty.Changed.AddClassHandler<ContourPlot>((x, e) =>
        {
            x.OnItemsSourceChanged(e);
        });

        XPathProperty.Changed.AddClassHandler<ContourPlot>((x, _) => x.OnPropertyAffectsData());
        YPathProperty.Changed.AddClassHandler<ContourPlot>((x, _) => x.OnPropertyAffectsData());
        ValuePathProperty.Changed.AddClassHandler<ContourPlot>((x, _) => x.OnPropertyAffectsData());
    }

    public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
        AvaloniaProperty.Register<ContourPlot, IEnumerable?>(nameof(ItemsSource));

    public static readonly StyledProperty<string?> XPathProperty =
        AvaloniaProperty.Register<ContourPlot, string?>(nameof(XPath));

    public static readonly StyledProperty<string?> YPathProperty =
        AvaloniaProperty.Register<ContourPlot, string?>(nameof(YPath));

    public static readonly StyledProperty<string?> ValuePathProperty =
        AvaloniaProperty.Register<ContourPlot, string?>(nameof(ValuePath));

    public static readonly StyledProperty<int> ContourLevelsProperty =
        AvaloniaProperty.Register<ContourPlot, int>(nameof(ContourLevels), 8);

    public static readonly StyledProperty<bool> ShowFillProperty =
        AvaloniaProperty.Register<ContourPlot, bool>(nameof(ShowFill), true);

    public static readonly StyledProperty<bool> ShowLinesProperty =
        AvaloniaProperty.Register<ContourPlot, bool>(nameof(ShowLines), true);

    public IEnumerable? ItemsSource
    {
        get => GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public string? XPath
    {
        get => GetValue(XPathProperty);
        set => SetValue(XPathProperty, value);
    }

    public string? YPath
    {
        get => GetValue(YPathProperty);
        set => SetValue(YPathProperty, value);
    }

    public string? ValuePath
    {
        get => GetValue(ValuePathProperty);
        set => SetValue(ValuePathProperty, value);
    }

    public int ContourLevels
    {
        get => GetValue(ContourLevelsProperty);
        set => SetValue(ContourLevelsProperty, value);
    }

    public bool ShowFill
    {
        get => GetValue(ShowFillProperty);
        set => SetValue(ShowFillProperty, value);
    }

    public bool ShowLines
    {
        get => GetValue(ShowLinesProperty);
        set => SetValue(ShowLinesProperty, value);
    }

    /// <summary>
    /// Starts true so the first Render builds the grid; Render clears it only after RecalculateGrid
    /// succeeds in running.
    /// </summary>
    private bool _needsRecalculation = true;
    
    // Cached reflection delegates
    private Type? _cachedItemType;
    /// <summary>
    /// The getters are valid only for _cachedItemType and the paths current when they were built,
    /// which is why any path change clears them.
    /// </summary>
    private Func<object, double>? _cachedGetX;
    private Func<object, double>? _cachedGetY;
    private Func<object, double>? _cachedGetValue;

    /// <summary>
    /// Handler for the ItemsSource property itself: hands the old and new collections to
    /// UpdateCollectionChangedSubscription so the live-change handler follows the current source,
    /// then marks the data dirty.
    /// </summary>
    private void OnItemsSourceChanged(AvaloniaPropertyChangedEventArgs e)
    {
        UpdateCollectionChangedSubscription(e.OldValue, e.NewValue, OnItemsSourceChanged);
        OnPropertyAffectsData();
        ReplayAnimation();
    }

    /// <summary>
    /// Collection mutations are not property changes, so AffectsRender does not fire for them and
    /// InvalidateVisual is called explicitly.
    /// </summary>
    private void OnItemsSourceChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        OnPropertyAffectsData();
        ReplayAnimation();
        InvalidateVisual();
    }

    private void OnPropertyAffectsData()
    {
        _needsRecalculation = true;
        InvalidateCachedAccessors();
    }

    /// <summary>
    /// Invalidates cached reflection accessors. Called when data source or bindings change.
    /// </summary>
    private void InvalidateCachedAccessors()
    {
        _cachedItemType = null;
        _cachedGetX = null;
        _cachedGetY = null;
        _cachedGetValue = null;
    }

    /// <summary>
    /// Re-subscribes to the current ItemsSource on attach and marks the data dirty, so the grid is
    /// rebuilt from the collection as it is now.
    /// </summary>
    protected override void OnLiveCollectionSubscriptionsAttached()
    {
        base.OnLiveCollectionSubscriptionsAttached();
        UpdateCollectionChangedSubscription(null, ItemsSource, OnItemsSourceChanged);
        OnPropertyAffectsData();
        InvalidateVisual();
    }

    /// <summary>
    /// Unsubscribes before the base detach runs, the reverse of the attach order.
    /// </summary>
    protected override void OnLiveCollectionSubscriptionsDetached()
    {
        UpdateCollectionChangedSubscription(ItemsSource, null, OnItemsSourceChanged);
        base.OnLiveCollectionSubscriptionsDetached();
    }

    protected override AutomationPeer OnCreateAutomationPeer()
    {
        return new ContourPlotAutomationPeer(this);
    }

    public override void Render(DrawingContext context)
    {
        base.Render(context);

        // Margins are 50 left, 20 right, titleHeight plus 20 top and 30 bottom; for example a 400
        // by 300 control with no title height gives a plot area of (50, 20, 330, 250).
        var bounds = new Rect(Bounds.Size);
        var titleHeight = MeasureTitleHeight();

        if (!string.IsNullOrEmpty(Title))
        {
            DrawTitle(context, bounds);
        }

        var plotArea = new Rect(
            50, titleHeight + 20,
            bounds.Width - 70,
            bounds.Height - titleHeight - 50);

        // Returning here leaves _needsRecalculation set, so the grid is built on the first Render
        // that has room to draw.
        if (plotArea.Width <= 0 || plotArea.Height <= 0)
            return;

        // Recalculate grid if needed
        if (_needsRecalculation)
        {
            RecalculateGrid();
            _needsRecalculation = false;
        }

        // Cleared before the early return so hit regions from earlier data do not outlive it.
        HitRegions.Clear();
        // Fewer than three points, or a degenerate x or y range, leaves no grid, so nothing below
        // is drawn, axes included.
        if (_dataPoints == null || _dataPoints.Count < 3 || _gridValues == null)
            return;

        // Cache instance fields as locals for better performance in hot path
        var dataPoints = _dataPoints;
        var minX = _minX;
        var maxX = _maxX;
        var minY = _minY;
        var maxY = _maxY;
        var minValue = _minValue;
        var maxValue = _maxValue;
        var gridValues = _gridValues;

        // Only the drawn fill and lines are clipped; the width grows with AnimationProgress to
        // reveal the plot from left to right, while hit regions and axes are not clipped.
        var animatedWidth = plotArea.Width * AnimationProgress;
        using (context.PushClip(new Rect(plotArea.Left, plotArea.Top, animatedWidth, plotArea.Height)))
        {
            if (ShowFill)
            {
                DrawFilledContours(context, plotArea, gridValues, GridResolution, minValue, maxValue);
            }

            if (ShowLines)
            {
                DrawContourLines(context, plotArea, gridValues, GridResolution, minValue, maxValue);
            }
        }

        HitRegions.Clear();

        // Register hit regions for data points
        if (IsInteractive())
        {
            foreach (var dp in dataPoints)
            {
                // Data coordinates map linearly into the plot area, with y flipped because screen
                // y grows downward; for example x = 5 in a 0 to 10 range and a plot area at left
                // 50, width 330 gives pixel 215. The divisors are nonzero because a grid exists
                // only when both ranges are at least 0.001.
                var pixelX = plotArea.Left + (dp.X - minX) / (maxX - minX) * plotArea.Width;
                var pixelY = plotArea.Bottom - (dp.Y - minY) / (maxY - minY) * plotArea.Height;

                // Each point gets a 10 by 10 pixel region centred on it, labelled with its
                // coordinates to one decimal place and carrying its value and source item.
                HitRegions.Add(new DataPointHitRegion(
                    new Rect(pixelX - 5, pixelY - 5, 10, 10),
                    this, 0,
                    $"({dp.X:F1}, {dp.Y:F1})",
                    dp.Value, dp.Item, null));
            }
        }

        DrawAxes(context, plotArea, minX, maxX, minY, maxY);
    }

    private void RecalculateGrid()
    {
        // The out arguments write the bounds straight into the fields that Render and the drawing
        // methods read later.
        var rawPoints = ExtractDataPoints(out _minX, out _maxX, out _minY, out _maxY, out _minValue, out _maxValue);

        _dataPoints = rawPoints;

        if (rawPoints.Count < 3)
        {
            _gridValues = null;
            return;
        }

        // Check if we have a valid range for grid interpolation
        if (Math.Abs(_maxX - _minX) < 0.001 || Math.Abs(_maxY - _minY) < 0.001)
        {
            _gridValues = null;
            return;
        }

        // Create interpolation grid
        var grid = new double[GridResolution, GridResolution];

        for (int gx = 0; gx < GridResolution; gx++)
        {
            for (int gy = 0; gy < GridResolution; gy++)
            {
                // Nodes are spaced evenly so that index 0 lands on the minimum and index 29 on the
                // maximum; the grid is indexed [x, y] with gy = 0 at minY.
                var x = _minX + (_maxX - _minX) * gx / (GridResolution - 1);
                var y = _minY + (_maxY - _minY) * gy / (GridResolution - 1);

                // Inverse distance weighting interpolation
                grid[gx, gy] = InterpolateValue(x, y, rawPoints);
            }
        }

        _gridValues = grid;
    }

    /// <summary>
    /// Normalises each cell's average of its four corner values against the data's value range;
    /// when every value is equal the range is zero and no fill is drawn.
    /// </summary>
    private void DrawFilledContours(DrawingContext context, Rect plotArea, double[,] grid, int gridResolution, double minVal, double maxVal)
    {
        var levels = ContourLevels;
        var range = maxVal - minVal;
        if (range <= 0) return;

        var cellWidth = plotArea.Width / (gridResolution - 1);
        var cellHeight = plotArea.Height / (gridResolution - 1);

        for (int gy = 0; gy < gridResolution - 1; gy++)
        {
            for (int gx = 0; gx < gridResolution - 1; gx++)
            {
                var avgValue = (grid[gx, gy] + grid[gx + 1, gy] +
                               grid[gx, gy + 1] + grid[gx + 1, gy + 1]) / 4;

                var t = (avgValue - minVal) / range;
                var color = GetColorForValue(t);

                // Rows are flipped so gy = 0, the lowest data row, is drawn at screen row 28; the
                // extra pixel of width and height overlaps neighbouring cells so no seams show
                // between rectangles.
                var rect = new Rect(
                    plotArea.Left + gx * cellWidth,
                    plotArea.Top + (gridResolution - 2 - gy) * cellHeight,
                    cellWidth + 1,
                    cellHeight + 1);

                var brush = SolidBrushCache.GetSolidBrush(color, 1.0);
                context.DrawRectangle(brush, null, rect);
            }
        }
    }

    /// <summary>
    /// Draws ContourLevels minus one isolines at evenly spaced thresholds minVal + range * level /
    /// levels; with the default 8 and values from 0 to 80 the thresholds are 10, 20, ..., 70, and a
    /// ContourLevels of 1 or less draws none.
    /// </summary>
    private void DrawContourLines(DrawingContext context, Rect plotArea, double[,] grid, int gridResolution, double minVal, double maxVal)
    {
        var levels = ContourLevels;
        var range = maxVal - minVal;
        if (range <= 0) return;

        var cellWidth = plotArea.Width / (gridResolution - 1);
        var cellHeight = plotArea.Height / (gridResolution - 1);

        // Line colour switches with dark mode so the isolines stay visible against the background.
        var pen = PenCache.GetPen(IsDarkMode() ? Brushes.White : Brushes.DarkSlateGray, 1.0, null, PenLineCap.Flat, PenLineJoin.Miter);

        for (int level = 1; level < levels; level++)
        {
            var threshold = minVal + range * level / levels;

            for (int gy = 0; gy < gridResolution - 1; gy++)
            {
                for (int gx = 0; gx < gridResolution - 1; gx++)
                {
                    DrawMarchingSquare(context, plotArea, grid, gx, gy, threshold,
                        cellWidth, cellHeight, gridResolution, pen);
                }
            }
        }
    }

    /// <summary>
    /// Marching squares for one cell: each corner at or above the threshold sets one bit (1 for
    /// v00, 2 for v10, 4 for v11, 8 for v01), and the resulting 4-bit case selects which edges the
    /// isoline crosses.
    /// </summary>
    private void DrawMarchingSquare(DrawingContext context, Rect plotArea, double[,] grid,
        int gx, int gy, double threshold, double cellWidth, double cellHeight,
        int gridResolution, IPen pen)
    {
        var v00 = grid[gx, gy];
        var v10 = grid[gx + 1, gy];
        var v01 = grid[gx, gy + 1];
        var v11 = grid[gx + 1, gy + 1];

        // Calculate configuration
        int config = 0;
        if (v00 >= threshold) config |= 1;
        if (v10 >= threshold) config |= 2;
        if (v11 >= threshold) config |= 4;
        if (v01 >= threshold) config |= 8;

        // All corners below (0) or all at or above (15) means the threshold does not cross this
        // cell.
        if (config == 0 || config == 15)
            return;

        // px, py is the cell's upper-left screen corner; v00 and v10 sit on the screen row py +
        // cellHeight, v01 and v11 on row py.
        var px = plotArea.Left + gx * cellWidth;
        var py = plotArea.Top + (gridResolution - 2 - gy) * cellHeight;

        // Interpolate edge crossings
        Point Interpolate(double va, double vb, double xa, double ya, double xb, double yb)
        {
            // Linear position of the threshold along an edge; for example va = 2, vb = 6 and
            // threshold 3 give t = 0.25. In every case drawn below, the edges used have one corner
            // on each side of the threshold, so vb - va is nonzero there.
            var t = (threshold - va) / (vb - va);
            return new Point(xa + t * (xb - xa), ya + t * (yb - ya));
        }

        // Edge points
        var topPoint = Interpolate(v00, v10, px, py + cellHeight, px + cellWidth, py + cellHeight);
        var bottomPoint = Interpolate(v01, v11, px, py, px + cellWidth, py);
        var leftPoint = Interpolate(v00, v01, px, py + cellHeight, px, py);
        var rightPoint = Interpolate(v10, v11, px + cellWidth, py + cellHeight, px + cellWidth, py);

        // Draw line segments based on configuration
        switch (config)
        {
            // Each case and its complement (the bits inverted) cross the same two edges, so they
            // share one segment.
            case 1: case 14:
                DrawLine(leftPoint, topPoint);
                break;
            case 2: case 13:
                DrawLine(topPoint, rightPoint);
                break;
            case 3: case 12:
                DrawLine(leftPoint, rightPoint);
                break;
            case 4: case 11:
                DrawLine(bottomPoint, rightPoint);
                break;
            // Cases 5 and 10 are the saddles, with diagonal corners above the threshold; each
            // draws two segments, paired without sampling the cell centre.
            case 5:
                DrawLine(leftPoint, bottomPoint);
                DrawLine(topPoint, rightPoint);
                break;
            case 6: case 9:
                DrawLine(topPoint, bottomPoint);
                break;
            case 7: case 8:
                DrawLine(leftPoint, bottomPoint);
                break;
            case 10:
                DrawLine(leftPoint, topPoint);
                DrawLine(bottomPoint, rightPoint);
                break;
        }

        void DrawLine(Point start, Point end)
        {
            context.DrawLine(pen, start, end);
        }
    }

    /// <summary>
    /// Piecewise-linear colour ramp over four equal quarters of t, clamped first so out-of-range
    /// inputs map to the end colours; t = 0 gives (68, 1, 84), t = 0.5 gives (195, 173, 114) and t
    /// = 1 gives (253, 69, 34), with fractions truncated by the byte casts.
    /// </summary>
    private Color GetColorForValue(double t)
    {
        t = Math.Clamp(t, 0, 1);

        if (t < 0.25)
        {
            var s = t / 0.25;
            return Color.FromRgb(
                (byte)(68 + s * 50),
                (byte)(1 + s * 83),
                (byte)(84 + s * 80));
        }
        else if (t < 0.5)
        {
            var s = (t - 0.25) / 0.25;
            return Color.FromRgb(
                (byte)(118 + s * 77),
                (byte)(84 + s * 89),
                (byte)(164 - s * 50));
        }
        else if (t < 0.75)
        {
            var s = (t - 0.5) / 0.25;
            return Color.FromRgb(
                (byte)(195 + s * 48),
                (byte)(173 - s * 84),
                (byte)(114 - s * 50));
        }
        else
        {
            var s = (t - 0.75) / 0.25;
            return Color.FromRgb(
                (byte)(243 + s * 10),
                (byte)(89 - s * 20),
                (byte)(64 - s * 30));
        }
    }

    /// <summary>
    /// Weights each sample by the inverse squared distance; for example, samples with values 10 and
    /// 20 at squared distances 1 and 4 give (10 + 5) / 1.25 = 12. Callers pass at least three
    /// points, so totalWeight is positive.
    /// </summary>
    private double InterpolateValue(double x, double y, List<DataPoint> points)
    {
        // Inverse distance weighting
        double weightedSum = 0;
        double totalWeight = 0;

        foreach (var p in points)
        {
            var distX = x - p.X;
            var distY = y - p.Y;
            var dist = distX * distX + distY * distY;

            // A node within squared distance 1e-8 of a sample takes that sample's value directly,
            // avoiding a near-infinite weight.
            if (dist < 1e-8)
            {
                return p.Value;
            }

            var weight = 1.0 / dist;
            weightedSum += weight * p.Value;
            totalWeight += weight;
        }

        return weightedSum / totalWeight;
    }

    /// <summary>
    /// Labels only the ends of each axis with the data minimum and maximum to one decimal place;
    /// the y labels are right-aligned 5 pixels left of the axis.
    /// </summary>
    private void DrawAxes(DrawingContext context, Rect plotArea, double minX, double maxX, double minY, double maxY)
    {
        var axisBrush = GetEffectiveAxisBrush();
        var labelForeground = GetEffectiveLabelForeground();
        var axisPen = PenCache.GetPen(axisBrush, 1.0, null, PenLineCap.Flat, PenLineJoin.Miter);
        var typeface = CachedTypeface;

        // X axis
        context.DrawLine(axisPen, new Point(plotArea.Left, plotArea.Bottom), new Point(plotArea.Right, plotArea.Bottom));

        // Y axis
        context.DrawLine(axisPen, new Point(plotArea.Left, plotArea.Top), new Point(plotArea.Left, plotArea.Bottom));

        // Labels
        var minXLabel = FormattedTextCache.GetFormattedText(minX.ToString("F1"), 10, labelForeground, typeface);
        var maxXLabel = FormattedTextCache.GetFormattedText(maxX.ToString("F1"), 10, labelForeground, typeface);
        context.DrawText(minXLabel, new Point(plotArea.Left, plotArea.Bottom + 5));
        context.DrawText(maxXLabel, new Point(plotArea.Right - maxXLabel.Width, plotArea.Bottom + 5));

        var minYLabel = FormattedTextCache.GetFormattedText(minY.ToString("F1"), 10, labelForeground, typeface);
        var maxYLabel = FormattedTextCache.GetFormattedText(maxY.ToString("F1"), 10, labelForeground, typeface);
        context.DrawText(minYLabel, new Point(plotArea.Left - minYLabel.Width - 5, plotArea.Bottom - minYLabel.Height / 2));
        context.DrawText(maxYLabel, new Point(plotArea.Left - maxYLabel.Width - 5, plotArea.Top));
    }

    /// <summary>
    /// Lightweight value-type representation of a data sample.
    /// </summary>
    private readonly record struct DataPoint(double X, double Y, double Value, object? Item);

    /// <summary>
    /// Each bound starts at the opposite infinity so the first item sets it; an empty source leaves
    /// them infinite, which the three-point check in RecalculateGrid then stops from being used.
    /// The list is pre-sized when the source reports a count.
    /// </summary>
    private List<DataPoint> ExtractDataPoints(out double minX, out double maxX, out double minY, out double maxY, out double minVal, out double maxVal)
    {
        var data = new List<DataPoint>(ItemsSource is ICollection c ? c.Count : 0);

        minX = double.PositiveInfinity; maxX = double.NegativeInfinity;
        minY = double.PositiveInfinity; maxY = double.NegativeInfinity;
        minVal = double.PositiveInfinity; maxVal = double.NegativeInfinity;

        if (ItemsSource == null) return data;

        foreach (var item in ItemsSource)
        {
            // Getters are rebuilt whenever the item type differs from the last one seen, so a
            // source that alternates between types rebuilds them repeatedly.
            EnsureCachedAccessors(item);

            var x = GetValue(item, XPath, _cachedGetX);
            var y = GetValue(item, YPath, _cachedGetY);
            var val = GetValue(item, ValuePath, _cachedGetValue);

            data.Add(new DataPoint(x, y, val, item));

            minX = Math.Min(minX, x); maxX = Math.Max(maxX, x);
            minY = Math.Min(minY, y); maxY = Math.Max(maxY, y);
            minVal = Math.Min(minVal, val); maxVal = Math.Max(maxVal, val);
        }

        return data;
    }

    /// <summary>
    /// Rebuilds reflection accessors only when the item type changes.
    /// </summary>
    private void EnsureCachedAccessors(object item)
    {
        // A null item leaves the previous getters in place; GetValue then sees the null item and
        // takes the path-based branch.
        if (item == null) return;
        var itemType = item.GetType();
        if (_cachedItemType == itemType) return;

        _cachedItemType = itemType;
        // A null path is passed to CreateGetter as an empty string.
        _cachedGetX = PropertyAccessor.CreateGetter<double>(itemType, XPath ?? string.Empty);
        _cachedGetY = PropertyAccessor.CreateGetter<double>(itemType, YPath ?? string.Empty);
        _cachedGetValue = PropertyAccessor.CreateGetter<double>(itemType, ValuePath ?? string.Empty);
    }

    private static double GetValue(object? item, string? path, Func<object, double>? getter)
    {
        // The cached getter is used when present, with 0.0 as the fallback value passed to
        // InvokeOrDefault and a context message naming the item's type; otherwise the value is
        // looked up by path through GetPropertyValue.
        if (item != null && getter != null)
        {
            return PropertyAccessor.InvokeOrDefault<double>(getter, item,
                $"reading contour plot value from '{item.GetType().Name}'", 0.0);
        }

        return PropertyAccessor.GetPropertyValue<double>(item, path);
    }

    /// <summary>
    /// Centres the bold 14-point title horizontally, 5 pixels from the top.
    /// </summary>
    protected override void DrawTitle(DrawingContext context, Rect bounds)
    {
        var typeface = CachedBoldTypeface;
        var text = FormattedTextCache.GetFormattedText(Title!, 14, GetEffectiveLabelForeground(), typeface);
        context.DrawText(text, new Point((bounds.Width - text.Width) / 2, 5));
    }
}

/// <summary>
/// Exposes the chart to accessibility tools as an image with the class name ContourPlot.
/// </summary>
internal class ContourPlotAutomationPeer : ChartAutomationPeer
{
    internal ContourPlotAutomationPeer(ContourPlot owner) : base(owner)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Image;
    }

    protected override string GetClassNameCore()
    {
        return nameof(ContourPlot);
    }
}
