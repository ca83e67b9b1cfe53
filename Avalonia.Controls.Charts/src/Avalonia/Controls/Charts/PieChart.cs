/*
 * Draws one or more pie or donut series into the control's bounds. It also lays out and draws a
 * clickable legend with one entry per slice, and records hit regions for pointer interaction.
 * Series added to Series become logical children, and their property changes mark the cached
 * legend list dirty. Render draws the title, fits a square chart area inside the plot bounds,
 * draws each series' slices and labels, then draws the legend. Per-slice visibility is a set of
 * hidden data indexes per series: legend toggle actions change it, and it is pruned against the
 * current slice count each time slices are read. The legend list is rebuilt lazily, and measuring
 * and drawing a horizontal legend must wrap items the same way.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Avalonia.Automation.Peers;
using Avalonia.Collections;
using Avalonia.Media;
using Avalonia.Metadata;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A pie chart control for Avalonia.
/// </summary>
public class PieChart : ChartBase
{
    /// <summary>
    /// Defines the <see cref="InnerRadiusFactor"/> property.
    /// </summary>
    public static readonly StyledProperty<double> InnerRadiusFactorProperty =
        AvaloniaProperty.Register<PieChart, double>(nameof(InnerRadiusFactor), 0.0);

    /// <summary>
    /// Registers InnerRadiusFactor as a render-affecting property, so changing it on any PieChart
    /// schedules a redraw without extra handling.
    /// </summary>
    static PieChart()
    {
        AffectsRender<PieChart>(InnerRadiusFactorProperty);
    }

    /// <summary>
    /// Backing store for Series; its CollectionChanged handler attaches and detaches each series,
    /// so items must be added through this list to be wired up.
    /// </summary>
    private readonly AvaloniaList<PieSeries> _series = new();
    /// <summary>
    /// Hidden slice indexes per series, keyed by the series instance. A missing key means nothing
    /// is hidden; empty sets are removed during pruning, and a series' entry is dropped when it
    /// leaves the collection.
    /// </summary>
    private readonly Dictionary<PieSeries, HashSet<int>> _hiddenDataPoints = new();
    /// <summary>
    /// Cached legend entries, reused across calls and valid only while _legendItemsDirty is false;
    /// callers receive this same list instance.
    /// </summary>
    private readonly List<ChartLegendItem> _legendItems = new();
    /// <summary>
    /// Scratch list reused by DrawSeries to hold the visible slices of one series; it is cleared at
    /// the start of each call, so its contents mean nothing outside that call.
    /// </summary>
    private readonly List<PieSliceRenderData> _liveSliceBuffer = new();
    /// <summary>
    /// Starts true so that the first legend request builds the list.
    /// </summary>
    private bool _legendItemsDirty = true;

    public PieChart()
    {
        // Subscribing here means series declared as XAML content or added in code are both
        // attached through OnSeriesCollectionChanged.
        _series.CollectionChanged += OnSeriesCollectionChanged;
    }

    protected override AutomationPeer OnCreateAutomationPeer()
    {
        return new PieChartAutomationPeer(this);
    }

    /// <summary>
    /// Gets the collection of series to display.
    /// </summary>
    [Content]
    public AvaloniaList<PieSeries> Series => _series;

    /// <summary>
    /// Gets or sets the inner radius factor (for donut charts), between 0 and 1.
    /// </summary>
    public double InnerRadiusFactor
    {
        get => GetValue(InnerRadiusFactorProperty);
        set => SetValue(InnerRadiusFactorProperty, value);
    }

    /// <summary>
    /// Keeps ownership, logical parenting, property subscriptions and hidden-slice state in step
    /// with the Series collection, then forces the legend and the visual to refresh.
    /// </summary>
    private void OnSeriesCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Clean up hidden data points: on Reset, clear all tracked series;
        // on Remove/Replace, clear only the affected series.
        if (e.Action == NotifyCollectionChangedAction.Reset)
        {
            _hiddenDataPoints.Clear();

            // A Reset carries no OldItems, so series are found by scanning LogicalChildren
            // instead; the loop runs backwards so that RemoveAt does not shift items not yet
            // visited.
            for (int i = LogicalChildren.Count - 1; i >= 0; i--)
            {
                if (LogicalChildren[i] is PieSeries series)
                {
                    series.PropertyChanged -= OnSeriesPropertyChanged;
                    series.OwnerChart = null;
                    ((ISetLogicalParent)series).SetParent(null);
                    LogicalChildren.RemoveAt(i);
                }
            }
        }

        // Remove and Replace list the outgoing series here; each is unsubscribed and detached and
        // loses its hidden-slice entry.
        if (e.OldItems != null)
        {
            foreach (PieSeries series in e.OldItems)
            {
                _hiddenDataPoints.Remove(series);
                series.PropertyChanged -= OnSeriesPropertyChanged;
                series.OwnerChart = null;
                ((ISetLogicalParent)series).SetParent(null);
                LogicalChildren.Remove(series);
            }
        }

        if (e.NewItems != null)
        {
            // Added series are numbered from their insertion index upward; for example, two series
            // inserted at index 3 get SeriesIndex 3 and 4.
            int seriesIndex = e.NewStartingIndex;

            foreach (PieSeries series in e.NewItems)
            {
                series.PropertyChanged += OnSeriesPropertyChanged;
                series.OwnerChart = this;
                series.SeriesIndex = seriesIndex++;
                ((ISetLogicalParent)series).SetParent(this);
                LogicalChildren.Add(series);
            }
        }

        InvalidateLegendItems();
        InvalidateVisual();
    }

    /// <summary>
    /// Any property change on any series, whatever the property, only marks the legend dirty;
    /// redrawing is left to the series' own invalidation.
    /// </summary>
    private void OnSeriesPropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
    {
        InvalidateLegendItems();
    }

    public override void Render(DrawingContext context)
    {
        using var profiling = BeginRenderDiagnosticsScope(context);
        base.Render(context);
        // Hit regions are rebuilt on every render, so stale ones are cleared first; a zero-sized
        // control returns right after and keeps none.
        HitRegions.Clear();

        var bounds = new Rect(Bounds.Size);

        if (bounds.Width <= 0 || bounds.Height <= 0)
        {
            return;
        }

        // Draw title
        if (!string.IsNullOrEmpty(Title))
        {
            DrawTitle(context, bounds);
        }

        // Compute plot bounds with title, legend, and padding exclusions
        var plotBounds = GetPlotBoundsWithTitleAndLegend(bounds, out var legendBounds);
        // The plot area is inset by 10px on each side, with the size clamped at zero. For example,
        // plot bounds (0,40,300,200) give a chart rect of (10,50,280,180).
        var chartRect = new Rect(
            plotBounds.X + 10,
            plotBounds.Y + 10,
            Math.Max(0, plotBounds.Width - 20),
            Math.Max(0, plotBounds.Height - 20));

        if (chartRect.Width > 0 && chartRect.Height > 0)
        {
            // The pie fits the shorter side: for the 280x180 rect above, the radius is 90 and the
            // center is (150,140). Every series shares this center and radius.
            var radius = Math.Min(chartRect.Width, chartRect.Height) / 2.0;
            if (radius > 0)
            {
                var center = new Point(chartRect.X + chartRect.Width / 2, chartRect.Y + chartRect.Height / 2);

                // Draw each series
                foreach (var series in _series)
                {
                    DrawSeries(context, center, radius, series);
                }
            }
        }

        // Draw legend
        if (legendBounds.Width > 0 && legendBounds.Height > 0)
        {
            DrawLegendContent(context, legendBounds);
        }
    }

    /// <summary>
    /// Computes the legend size the base layout reserves, using the same 11pt text and 20px row
    /// pitch that DrawLegendContent uses. Each item is 16px wide plus its text: a 12px marker and a
    /// 4px gap.
    /// </summary>
    protected override Size MeasureLegendContent(Size availableSize)
    {
        var legendItems = GetPieLegendItems();
        if (legendItems.Count == 0)
        {
            return new Size(0, 0);
        }

        var typeface = CachedTypeface;
        var textBrush = GetEffectiveLabelForeground();

        // A side legend is one column: as wide as the widest item and 20px per item. For example,
        // 3 items whose widest text is 60px measure 76x60.
        if (LegendPosition is LegendPosition.Left or LegendPosition.Right)
        {
            var maxWidth = 0.0;
            foreach (var item in legendItems)
            {
                var textLayout = FormattedTextCache.GetFormattedText(item.Text ?? string.Empty, 11, textBrush, typeface);
                maxWidth = Math.Max(maxWidth, 16 + textLayout.Width);
            }

            return new Size(maxWidth, legendItems.Count * 20);
        }

        if (availableSize.Width <= 0)
        {
            return new Size(0, 0);
        }

        var totalHeight = 0.0;
        var currentWidth = 0.0;
        var maxRowWidth = 0.0;
        const double horizontalSpacing = 20.0;
        const double bottomPadding = 10.0;
        // Reserves 20px margins on both sides before wrapping, which matches the non-floating
        // limit in DrawLegendContent.
        var availableWidth = Math.Max(0, availableSize.Width - 2 * 20);

        // Greedy wrap: an item goes on the current row if the row width plus 20px spacing plus its
        // width fits. With 200px available and three 90px items, the first two fill the row at
        // exactly 200 and the third wraps, giving a size of 200x50.
        for (int i = 0; i < legendItems.Count; i++)
        {
            var item = legendItems[i];
            var textLayout = FormattedTextCache.GetFormattedText(item.Text ?? string.Empty, 11, textBrush, typeface);
            var itemWidth = 16 + textLayout.Width;

            if (i > 0)
            {
                if (currentWidth + horizontalSpacing + itemWidth > availableWidth)
                {
                    maxRowWidth = Math.Max(maxRowWidth, currentWidth);
                    currentWidth = 0;
                    totalHeight += 20;
                }
                else
                {
                    currentWidth += horizontalSpacing;
                }
            }

            currentWidth += itemWidth;
        }

        maxRowWidth = Math.Max(maxRowWidth, currentWidth);
        // totalHeight counts only the wraps, so one more 20px row is added for the first row, plus
        // 10px bottom padding.
        return new Size(maxRowWidth, totalHeight + 20 + bottomPadding);
    }

    /// <summary>
    /// Centers the bold 16pt title horizontally at a fixed y of 5; Render calls this only when
    /// Title is non-empty, which the null-forgiving Title! relies on.
    /// </summary>
    protected override void DrawTitle(DrawingContext context, Rect bounds)
    {
        var typeface = CachedBoldTypeface;
        var textBrush = GetEffectiveLabelForeground();

        var textLayout = FormattedTextCache.GetFormattedText(Title!, 16, textBrush, typeface);
        var x = (bounds.Width - textLayout.Width) / 2;

        context.DrawText(textLayout, new Point(x, 5));
    }

    protected override IReadOnlyList<ChartLegendItem> GetLegendItemsCore()
    {
        return GetPieLegendItems();
    }

    /// <summary>
    /// Returns the cached list if it is clean; otherwise it rebuilds one entry per drawable slice
    /// of every series, in series order and then slice order.
    /// </summary>
    private List<ChartLegendItem> GetPieLegendItems()
    {
        if (!_legendItemsDirty)
        {
            return _legendItems;
        }

        _legendItems.Clear();

        for (int seriesIndex = 0; seriesIndex < _series.Count; seriesIndex++)
        {
            var series = _series[seriesIndex];
            // Series without an ItemsSource add no entries, as DrawSeries also draws nothing for
            // them.
            if (series.ItemsSource == null)
            {
                continue;
            }

            // The slices are read into a list so the count is known for pruning and each index is
            // stable.
            var dataPoints = series.GetSlices().ToList();

            // Pruning here drops hidden indexes that the data source no longer has, so a shrunk
            // source cannot leave stale hidden state behind.
            PruneHiddenDataPoints(series, dataPoints.Count);

            for (int dataIndex = 0; dataIndex < dataPoints.Count; dataIndex++)
            {
                var (label, value, dataItem) = dataPoints[dataIndex];
                // Non-finite and negative values are skipped, as DrawSeries skips them, so each
                // entry matches a slice that can be drawn; hidden slices still get an entry,
                // marked not visible.
                if (!double.IsFinite(value) || value < 0)
                {
                    continue;
                }

                var text = label?.ToString();
                if (string.IsNullOrWhiteSpace(text))
                {
                    // Fallback text is the series title or its 1-based position, then the 1-based
                    // point number; for example, the third point of an untitled first series reads
                    // "Series 1 3".
                    text = $"{series.Title ?? $"Series {seriesIndex + 1}"} {dataIndex + 1}";
                }

                // Copies to fresh locals so that each ToggleAction closure captures its own series
                // and index instead of the loop variables.
                var toggleIndex = dataIndex;
                var legendSeries = series;
                _legendItems.Add(new ChartLegendItem
                {
                    Text = text,
                    Fill = ResolvePointBrush(legendSeries, toggleIndex, dataItem),
                    Stroke = legendSeries.Stroke,
                    MarkerShape = LegendMarkerShape.Rectangle,
                    SeriesIndex = seriesIndex,
                    IsVisible = legendSeries.IsVisible && !IsDataPointHidden(legendSeries, toggleIndex),
                    Source = legendSeries,
                    ToggleAction = () => ToggleDataPointVisibility(legendSeries, toggleIndex),
                });
            }
        }

        _legendItemsDirty = false;
        return _legendItems;
    }

    /// <summary>
    /// Draws one series: it sums the visible values, gives each slice a sweep proportional to its
    /// share, draws unselected slices and then selected ones, and finally draws labels.
    /// </summary>
    private void DrawSeries(DrawingContext context, Point center, double radius, PieSeries series)
    {
        if (!series.IsVisible || series.ItemsSource == null)
        {
            return;
        }

        var liveSlices = series.GetSlices().ToList();
        if (liveSlices.Count == 0)
        {
            return;
        }

        // Pruning comes before the total is computed, so hidden indexes beyond the current count
        // never affect the result.
        PruneHiddenDataPoints(series, liveSlices.Count);

        // Only visible, finite, non-negative values count toward the total, so hiding a slice
        // makes the rest grow to fill the circle.
        double total = 0;
        for (int i = 0; i < liveSlices.Count; i++)
        {
            if (IsDataPointHidden(series, i))
            {
                continue;
            }

            var (_, value, _) = liveSlices[i];
            if (double.IsFinite(value) && value >= 0)
            {
                total += value;
            }
        }

        // A zero total (all hidden, empty or zero-valued) draws nothing for this series, labels
        // included.
        if (total <= 0)
        {
            return;
        }

        // The series factor overrides the chart-wide one; it is capped at 0.95 so a ring keeps
        // some width, and a non-finite value turns into a solid pie.
        var innerFactor = series.InnerRadiusFactor ?? InnerRadiusFactor;
        innerFactor = double.IsFinite(innerFactor) ? Math.Clamp(innerFactor, 0, 0.95) : 0;

        // A non-finite RadiusFactor defaults to 0.9. For example, radius 90 with an inner factor
        // of 0.5 and a radius factor of 0.9 gives inner and outer radii of 45 and 81.
        var radiusFactor = double.IsFinite(series.RadiusFactor)
            ? Math.Clamp(series.RadiusFactor, 0, 1)
            : 0.9;

        var innerRadius = radius * innerFactor;
        var outerRadius = radius * radiusFactor;

        if (!double.IsFinite(innerRadius) || !double.IsFinite(outerRadius) || outerRadius <= 0)
        {
            return;
        }

        // Angles are in degrees with y pointing down, so the default of -90 starts at the top and
        // positive sweeps run clockwise.
        var startAngle = double.IsFinite(series.StartAngle) ? series.StartAngle : -90.0;
        var animationProgress = series.AnimationProgress;
        // Slices become hit targets only once the animation has finished and the series has
        // pointer interactions, so partly swept slices register no regions.
        var registerHitRegions = animationProgress >= 1.0 && HasSeriesPointerInteractions(series);

        _liveSliceBuffer.Clear();
        for (int i = 0; i < liveSlices.Count; i++)
        {
            if (IsDataPointHidden(series, i))
            {
                continue;
            }

            var (label, value, dataItem) = liveSlices[i];
            if (!double.IsFinite(value) || value < 0)
            {
                continue;
            }

            // For example, values 30 and 10 (total 40) sweep 270 and 90 degrees at progress 1, but
            // 135 and 45 at progress 0.5, so the pie grows around from the start angle.
            var sweepAngle = (value / total) * 360 * animationProgress;
            // The stored index is the original data index, not the position among visible slices,
            // so selection, brushes and hit regions all use unfiltered indexes.
            _liveSliceBuffer.Add(new PieSliceRenderData(i, label, value, dataItem, startAngle, sweepAngle, ResolvePointBrush(series, i, dataItem)));
            startAngle += sweepAngle;
        }

        // Draw unselected slices first so that selected slices are drawn on top.
        foreach (var s in _liveSliceBuffer)
        {
            if (!series.IsDataPointSelected(s.Index))
            {
                DrawPieSlice(context, center, innerRadius, outerRadius, s.StartAngle, s.SweepAngle, s.Brush, series, s.Index, s.Label?.ToString(), s.Value, s.DataItem, registerHitRegions);
            }
        }

        // Selected slices are drawn last so that their selection stroke and any highlight offset
        // sit above their neighbours.
        foreach (var s in _liveSliceBuffer)
        {
            if (series.IsDataPointSelected(s.Index))
            {
                DrawPieSlice(context, center, innerRadius, outerRadius, s.StartAngle, s.SweepAngle, s.Brush, series, s.Index, s.Label?.ToString(), s.Value, s.DataItem, registerHitRegions);
            }
        }

        // Labels come after every slice so no slice fill covers them.
        if (!series.ShowLabels)
        {
            return;
        }

        // Draw labels
        foreach (var s in _liveSliceBuffer)
        {
            DrawPieLabel(context, center, outerRadius, s.StartAngle, s.SweepAngle, s.Label, s.Value, total, series);
        }
    }

    /// <summary>
    /// Builds one slice outline, applies selection and highlight styling, fills and strokes it,
    /// and, if asked, records a hit region that matches where it was drawn.
    /// </summary>
    private void DrawPieSlice(
        DrawingContext context,
        Point center,
        double innerRadius,
        double outerRadius,
        double startAngle,
        double sweepAngle,
        IBrush brush,
        PieSeries series,
        int dataIndex,
        string? label,
        double value,
        object? dataItem,
        bool registerHitRegion)
    {
        // A non-positive sweep, such as from a zero value or zero animation progress, draws
        // nothing; this also keeps degenerate arcs out of the geometry.
        if (!IsFinitePoint(center) ||
            !double.IsFinite(innerRadius) ||
            !double.IsFinite(outerRadius) ||
            !double.IsFinite(startAngle) ||
            !double.IsFinite(sweepAngle) ||
            outerRadius <= 0 ||
            sweepAngle <= 0)
        {
            return;
        }

        // The PathGeometry arc flag requires SweepAngle < 360°.
        sweepAngle = Math.Min(sweepAngle, 359.99);

        // Clamp inner radius so it always stays below the outer radius
        innerRadius = Math.Clamp(innerRadius, 0, outerRadius * 0.95);

        // Create slice geometry
        var sliceGeometry = new StreamGeometry();
        using (var ctx = sliceGeometry.Open())
        {
            // For example, start -90 and sweep 90 put outerStart at the top (cx, cy-r) and
            // outerEnd at the right (cx+r, cy).
            double startAngleRad = startAngle * Math.PI / 180.0;
            double endAngleRad = (startAngle + sweepAngle) * Math.PI / 180.0;

            var outerStart = new Point(
                center.X + outerRadius * Math.Cos(startAngleRad),
                center.Y + outerRadius * Math.Sin(startAngleRad));
            var outerEnd = new Point(
                center.X + outerRadius * Math.Cos(endAngleRad),
                center.Y + outerRadius * Math.Sin(endAngleRad));

            // Two endpoints fit both a short and a long arc, so sweeps above 180 degrees must ask
            // for the large arc explicitly.
            bool isLargeArc = sweepAngle > 180;

            if (innerRadius > 0)
            {
                // Donut slice
                var innerStart = new Point(
                    center.X + innerRadius * Math.Cos(startAngleRad),
                    center.Y + innerRadius * Math.Sin(startAngleRad));
                var innerEnd = new Point(
                    center.X + innerRadius * Math.Cos(endAngleRad),
                    center.Y + innerRadius * Math.Sin(endAngleRad));

                // The donut outline runs clockwise along the outer arc, steps inward, comes back
                // counter-clockwise along the inner arc and closes, leaving the hole unfilled.
                ctx.BeginFigure(outerStart, true);
                ctx.ArcTo(outerEnd, new Size(outerRadius, outerRadius), 0, isLargeArc, SweepDirection.Clockwise);
                ctx.LineTo(innerEnd);
                ctx.ArcTo(innerStart, new Size(innerRadius, innerRadius), 0, isLargeArc, SweepDirection.CounterClockwise);
                ctx.LineTo(outerStart);
            }
            else
            {
                // Pie slice
                ctx.BeginFigure(center, true);
                // A pie slice is a wedge: from the center out to the arc start, around the arc,
                // and back to the center.
                ctx.LineTo(outerStart);
                ctx.ArcTo(outerEnd, new Size(outerRadius, outerRadius), 0, isLargeArc, SweepDirection.Clockwise);
                ctx.LineTo(center);
            }

            ctx.EndFigure(true);
        }

        // The stroke defaults to white. Selection swaps the fill for SelectionBrush when one is
        // set, and swaps stroke color and thickness only when SelectionStroke is set.
        var strokeColor = series.Stroke ?? Brushes.White;
        var strokeThickness = series.StrokeThickness;
        if (series.IsDataPointSelected(dataIndex))
        {
            brush = series.SelectionBrush ?? brush;
            var selectedStrokeColor = series.SelectionStroke;
            if (selectedStrokeColor != null)
            {
                strokeColor = selectedStrokeColor;
                strokeThickness = series.SelectionStrokeThickness;
            }
        }

        IDisposable? highlightExplodePush = null;
        IDisposable? highlightEffectsPush = null;
        double highlightExplodeX = 0;
        double highlightExplodeY = 0;
        var didHighlightExplode = false;

        if (series.IsHighlightEnabled)
        {
            // A positive explode offset moves the whole slice outward along its bisector; for
            // example, a mid-angle of 0 degrees with offset 10 translates it by (10,0).
            var explodeOffset = GetHighlightExplodeOffset(series, dataIndex, 10);
            if (explodeOffset > 0.001)
            {
                var midAngleRad = (startAngle + sweepAngle / 2.0) * Math.PI / 180.0;
                highlightExplodeX = explodeOffset * Math.Cos(midAngleRad);
                highlightExplodeY = explodeOffset * Math.Sin(midAngleRad);
                didHighlightExplode = true;
                highlightExplodePush = context.PushTransform(Avalonia.Matrix.CreateTranslation(highlightExplodeX, highlightExplodeY));
            }

            // Dimming below about 1 is applied either by changing the brush color or by pushing
            // opacity for brushes that are not solid.
            var dimOpacity = GetHighlightDimOpacity(series, dataIndex);
            if (dimOpacity < 0.999)
            {
                if (brush is ISolidColorBrush)
                {
                    // For solid brushes, substitute Color.Opacity instead of pushing context opacity,
                    // which would compose with enclosing view opacity and leave per-slice seams.
                    brush = SolidBrushCache.GetBrushWithOpacity(brush, dimOpacity);
                }
                else
                {
                    highlightEffectsPush = context.PushOpacity(dimOpacity);
                }
            }
        }

        // The using declarations pop the pushed opacity and transform, in reverse order, when the
        // method returns; a null value here is allowed and does nothing.
        using var explodeConstruct = highlightExplodePush;
        using var effectsConstruct = highlightEffectsPush;

        // With a hole, the stroke follows the whole ring outline, so fill and stroke are drawn in
        // one call.
        if (innerRadius > 0)
        {
            // For donut charts, draw the fill and the stroke together.
            var pen = strokeThickness > 0 ? PenCache.GetPen(strokeColor, strokeThickness, null, PenLineCap.Flat, PenLineJoin.Miter) : null;
            context.DrawGeometry(brush, pen, sliceGeometry);
        }
        else
        {
            // For pie charts, draw fill without stroke to prevent overlapping stroke artifacts in the center
            context.DrawGeometry(brush, null, sliceGeometry);

            // Draw the stroke along the outer arc only
            if (strokeThickness > 0)
            {
                var pen = PenCache.GetPen(strokeColor, strokeThickness, null, PenLineCap.Flat, PenLineJoin.Miter);
                // The outer arc is rebuilt as an open figure with the same angles and large-arc
                // rule as the fill, so the stroke lines up with the fill's edge.
                double startAngleRad = startAngle * Math.PI / 180.0;
                double endAngleRad = (startAngle + sweepAngle) * Math.PI / 180.0;

                var borderGeometry = new StreamGeometry();
                using (var ctx = borderGeometry.Open())
                {
                    var outerStart = new Point(
                        center.X + outerRadius * Math.Cos(startAngleRad),
                        center.Y + outerRadius * Math.Sin(startAngleRad));
                    var outerEnd = new Point(
                        center.X + outerRadius * Math.Cos(endAngleRad),
                        center.Y + outerRadius * Math.Sin(endAngleRad));

                    ctx.BeginFigure(outerStart, false);
                    ctx.ArcTo(outerEnd, new Size(outerRadius, outerRadius), 0, sweepAngle > 180, SweepDirection.Clockwise);
                    ctx.EndFigure(false);
                }
                context.DrawGeometry(null, pen, borderGeometry);
            }
        }

        if (registerHitRegion)
        {
            // sliceGeometry itself is never translated, so a copy moved by the explode offset is
            // used; otherwise hit testing would miss the slice where it is shown.
            var hitRegionGeometry = didHighlightExplode
                ? ChartBase.TranslateGeometry(sliceGeometry, highlightExplodeX, highlightExplodeY)
                : sliceGeometry;
            // Regions with non-finite bounds are not recorded, so hit testing never sees them.
            if (IsFiniteRect(hitRegionGeometry.Bounds))
            {
                HitRegions.Add(new DataPointHitRegion(hitRegionGeometry.Bounds, series, dataIndex, label, value, dataItem, hitRegionGeometry));
            }
        }
    }

    /// <summary>
    /// Places one label at the slice bisector, inside at 70% or outside at 120% of the outer
    /// radius, and centers the text on that point.
    /// </summary>
    private void DrawPieLabel(DrawingContext context, Point center, double radius, double startAngle, double sweepAngle, object? label, double value, double total, PieSeries series)
    {
        // 18 degrees is 5% of a full circle at animation progress 1, so smaller slices, and slices
        // still growing, get no label.
        if (sweepAngle < 18)
        {
            return; // Skip labels for very small slices
        }

        if (!IsFinitePoint(center) ||
            !double.IsFinite(radius) ||
            !double.IsFinite(startAngle) ||
            !double.IsFinite(sweepAngle) ||
            !double.IsFinite(value) ||
            !double.IsFinite(total) ||
            total <= 0)
        {
            return;
        }

        double midAngleRad = (startAngle + sweepAngle / 2.0) * Math.PI / 180.0;
        double labelRadius = radius * 0.7; // Position at 70% of outer radius

        if (series.LabelPosition == PieLabelPosition.Outside)
        {
            labelRadius = radius * 1.2;
        }

        var labelX = center.X + labelRadius * Math.Cos(midAngleRad);
        var labelY = center.Y + labelRadius * Math.Sin(midAngleRad);

        // The percentage is of the visible total; for example, 30 of 40 becomes "75.0%".
        var percentage = (value / total) * 100;
        var textForPercentage = $"{percentage:F1}%";

        // Any format value not listed falls back to the percentage text.
        string labelText = series.SliceLabelFormat switch
        {
            PieLabelFormat.Value => value.ToString("N0"),
            PieLabelFormat.Percentage => textForPercentage,
            PieLabelFormat.Category => label?.ToString() ?? string.Empty,
            PieLabelFormat.CategoryAndPercentage => $"{label}: {textForPercentage}",
            _ => textForPercentage
        };

        var typeface = CachedTypeface;
        var textLayout = FormattedTextCache.GetFormattedText(labelText, series.LabelFontSize, series.LabelForeground ?? Foreground ?? Brushes.White, typeface);

        context.DrawText(textLayout, new Point(labelX - textLayout.Width / 2, labelY - textLayout.Height / 2));
    }

    private static bool IsFinitePoint(Point p) =>
        double.IsFinite(p.X) && double.IsFinite(p.Y);

    private static bool IsFiniteRect(Rect r) =>
        double.IsFinite(r.X) && double.IsFinite(r.Y) && double.IsFinite(r.Width) && double.IsFinite(r.Height);

    /// <summary>
    /// Draws the legend entries in one of two layouts: a single column for side positions, or
    /// centered, wrapped rows otherwise. It registers a hit region for each entry, which is how
    /// clicks reach each item's ToggleAction.
    /// </summary>
    protected override void DrawLegendContent(DrawingContext context, Rect legendBounds)
    {
        var legendItems = GetPieLegendItems();
        if (legendItems.Count == 0)
        {
            return;
        }

        var typeface = CachedTypeface;
        var textBrush = GetEffectiveLabelForeground();

        if (LegendPosition is LegendPosition.Left or LegendPosition.Right)
        {
            var x = legendBounds.X;
            var startY = legendBounds.Y;

            for (var i = 0; i < legendItems.Count; i++)
            {
                var item = legendItems[i];
                var textLayout = FormattedTextCache.GetFormattedText(item.Text ?? string.Empty, 11, textBrush, typeface);
                var y = startY + i * 20;
                // The hit region covers the marker and the text at a 12px height, and uses the
                // legend index i.
                var bounds = new Rect(x, y, 16 + textLayout.Width, 12);
                AddLegendHitRegion(bounds, item, i);

                // A missing fill falls back to the palette brush for the legend index, not the
                // data index.
                var fill = item.Fill ?? GetSeriesBrush(i);
                var drawFill = fill;
                // A hidden entry draws solid fills at half opacity; other brush types are drawn
                // unchanged, and only the text is greyed.
                if (!item.IsVisible && fill is ISolidColorBrush)
                {
                    drawFill = SolidBrushCache.GetBrushWithOpacity(fill, 0.5);
                }
                context.DrawRectangle(drawFill, null, new Rect(x, y, 12, 12));

                if (!item.IsVisible)
                {
                    var inactiveBrush = SolidBrushCache.GetBrushOrFallback(textBrush, 0.5, Colors.Black);
                    textLayout = FormattedTextCache.GetFormattedText(item.Text ?? string.Empty, 11, inactiveBrush, typeface);
                }

                context.DrawText(textLayout, new Point(x + 12 + 4, y - 1));
            }

            return;
        }

        // A floating legend is only as wide as its measured rows, so it wraps at its full width.
        var availableWidth = Math.Max(0, LegendPosition == LegendPosition.Floating ? legendBounds.Width : legendBounds.Width - 2 * 20);
        var rows = new List<List<(ChartLegendItem Item, FormattedText TextLayout, double ItemWidth, int Index)>>();
        var currentRow = new List<(ChartLegendItem Item, FormattedText TextLayout, double ItemWidth, int Index)>();
        var currentWidth = 0.0;

        for (var i = 0; i < legendItems.Count; i++)
        {
            var item = legendItems[i];
            var textLayout = FormattedTextCache.GetFormattedText(item.Text ?? string.Empty, 11, textBrush, typeface);
            const double horizontalSpacing = 20.0;
            var itemWidth = 16 + textLayout.Width;
            var extra = currentRow.Count > 0 ? horizontalSpacing : 0.0;

            // This wrap has to match MeasureLegendContent, or rows drawn here would not fit the
            // measured height. Here the limit is also the legend width less the 20px side margins.
            if (currentRow.Count > 0 && currentWidth + extra + itemWidth > availableWidth)
            {
                // The current row is closed and the item that did not fit starts the next one,
                // with its width as the new row width.
                rows.Add(currentRow);
                currentRow = new() { (item, textLayout, itemWidth, i) };
                currentWidth = itemWidth;
            }
            else
            {
                currentRow.Add((item, textLayout, itemWidth, i));
                currentWidth += itemWidth + extra;
            }
        }

        if (currentRow.Count > 0)
        {
            rows.Add(currentRow);
        }

        var startYHorizontal = legendBounds.Y;

        for (var r = 0; r < rows.Count; r++)
        {
            var row = rows[r];

            var totalRowWidth = 0.0;
            foreach (var entry in row)
            {
                totalRowWidth += entry.ItemWidth;
            }
            // Row width includes the 20px gaps between items, matching the advance used when
            // drawing them.
            totalRowWidth += (row.Count - 1) * 20.0;

            // Each row is centered within the legend bounds; a row wider than the bounds starts at
            // the left edge instead of going negative.
            var startX = legendBounds.X + Math.Max(0, (legendBounds.Width - totalRowWidth) / 2);
            var y = startYHorizontal + r * 20;

            foreach (var entry in row)
            {
                var bounds = new Rect(startX, y, entry.ItemWidth, 12);
                AddLegendHitRegion(bounds, entry.Item, entry.Index);

                var fill = entry.Item.Fill ?? GetSeriesBrush(entry.Index);
                var drawFill = fill;
                var textLayoutToDraw = entry.TextLayout;

                if (!entry.Item.IsVisible)
                {
                    if (fill is ISolidColorBrush)
                    {
                        drawFill = SolidBrushCache.GetBrushWithOpacity(fill, 0.5);
                    }

                    var inactiveBrush = SolidBrushCache.GetBrushOrFallback(textBrush, 0.5, Colors.Black);
                    textLayoutToDraw = FormattedTextCache.GetFormattedText(entry.Item.Text ?? string.Empty, 11, inactiveBrush, typeface);
                }

                context.DrawRectangle(drawFill, null, new Rect(startX, y, 12, 12));
                context.DrawText(textLayoutToDraw, new Point(startX + 12 + 4, y - 1));
                startX += entry.ItemWidth + 20; // 20px horizontal spacing between items
            }
        }
    }

    private bool IsDataPointHidden(PieSeries series, int dataIndex)
    {
        return _hiddenDataPoints.TryGetValue(series, out var hiddenIndexes) &&
               hiddenIndexes.Contains(dataIndex);
    }

    /// <summary>
    /// The first click on an entry of a hidden series shows the series again and leaves the slice
    /// states unchanged; later clicks toggle the single slice.
    /// </summary>
    private void ToggleDataPointVisibility(PieSeries series, int dataIndex)
    {
        if (!series.IsVisible)
        {
            series.IsVisible = true;
            InvalidateLegendItems();
            InvalidateVisual();
            return;
        }

        if (!_hiddenDataPoints.TryGetValue(series, out var hiddenIndexes))
        {
            hiddenIndexes = new();
            _hiddenDataPoints[series] = hiddenIndexes;
        }

        // HashSet.Add returns false when the index is already present, so one call covers both
        // hiding and unhiding.
        if (!hiddenIndexes.Add(dataIndex))
        {
            hiddenIndexes.Remove(dataIndex);
        }

        InvalidateLegendItems();
        InvalidateVisual();
    }

    /// <summary>
    /// Removes indexes outside 0..count-1 and drops the series' entry when none remain, so an
    /// absent key stays the common "nothing hidden" case.
    /// </summary>
    private void PruneHiddenDataPoints(PieSeries series, int dataPointCount)
    {
        if (!_hiddenDataPoints.TryGetValue(series, out var hiddenIndexes))
        {
            return;
        }

        hiddenIndexes.RemoveWhere(index => index < 0 || index >= dataPointCount);
        if (hiddenIndexes.Count == 0)
        {
            _hiddenDataPoints.Remove(series);
        }
    }

    /// <summary>
    /// Reads a brush from the data item through PointBrushPath when one is set; a missing path, a
    /// null item or a null value all fall back to the palette brush for the data index.
    /// </summary>
    private IBrush ResolvePointBrush(PieSeries series, int dataIndex, object? dataItem)
    {
        var fallback = GetSeriesBrush(dataIndex);

        if (!string.IsNullOrEmpty(series.PointBrushPath) && dataItem != null)
        {
            var pointBrush = PropertyAccessor.GetPropertyValue<IBrush>(dataItem, series.PointBrushPath);
            if (pointBrush != null)
            {
                return pointBrush;
            }
        }

        return fallback;
    }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        // Out-of-range values are clamped and written back, which re-enters this handler with a
        // value in range; for example, 1.5 becomes 1. NaN passes both comparisons unchanged, and
        // DrawSeries then treats it as 0.
        if (change.Property == InnerRadiusFactorProperty)
        {
            var factor = change.GetNewValue<double>();
            if (factor < 0 || factor > 1)
            {
                SetValue(InnerRadiusFactorProperty, Math.Clamp(factor, 0, 1));
            }
        }
    }

    /// <summary>
    /// The flag is set after the base call, so the next GetPieLegendItems call rebuilds the list.
    /// </summary>
    protected override void InvalidateLegendItems()
    {
        base.InvalidateLegendItems();
        _legendItemsDirty = true;
    }

    protected override IEnumerable<ChartSeries> GetSeriesCore() => _series.Cast<ChartSeries>();

    /// <summary>
    /// A snapshot of one visible slice, taken once per render so the two slice passes and the label
    /// pass share the same angles and brush.
    /// </summary>
    private readonly record struct PieSliceRenderData(
        int Index,
        object? Label,
        double Value,
        object? DataItem,
        double StartAngle,
        double SweepAngle,
        IBrush Brush);
}
