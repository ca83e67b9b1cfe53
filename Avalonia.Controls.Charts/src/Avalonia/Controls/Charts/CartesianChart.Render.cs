/*
 * Keeps a Cartesian chart in step with its series collection, batches redraw requests, works out
 * the plot rectangle and paints each frame in a fixed layer order. Series collection and property
 * changes detach or attach series, invalidate technical indicators, drop the cached ranges and
 * bounds, clear the trackball cache and end in RequestUpdate. RequestUpdate either invalidates the
 * visual at once or, while the SuspendUpdates counter is above zero, only sets a pending flag that
 * ResumeUpdates acts on. ArrangeOverride stores the plot rectangle in LastPlotBounds, and Render
 * reuses it. Render computes data bounds, nice ranges and tick values once and hands the same
 * numbers to the grid, series, annotation, axis and crosshair drawing so they line up.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Avalonia.LogicalTree;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Specialized chart with two axes for value and category.
/// </summary>
public partial class CartesianChart : AxisGridPlotAreaChartBase
{
    private void OnSeriesCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // A move only changes order, so series are renumbered by position and the caches are
        // cleared. Nothing is detached or attached, no events fire and the zoom is not reset.
        if (e.Action == NotifyCollectionChangedAction.Move)
        {
            // ZOrder follows the index in Series2. For example, moving the last of three series to
            // the front gives it 0 and shifts the others to 1 and 2.
            int zOrder = 0;
            foreach (CartesianSeries series in Series2)
            {
                series.ZOrder = zOrder++;
            }

            IsSecondaryRangeCached = false;
            CachedBounds = null;
            CachedAutoRange = null;
            Trackball?.ClearCache();
            InvalidateLegendItems();
            SyncRangeSelectors();
            RequestUpdate();
            return;
        }

        List<CartesianSeries>? removedSeries = null;
        List<CartesianSeries>? addedSeries = null;

        // True for Reset and for Remove or Replace. In that case SeriesAdded events are held back
        // until the caches are cleared and SeriesRemoved has fired, so a Replace reports removal
        // before addition. For a plain Add, SeriesAdded fires inside the loop below, before the
        // caches are cleared.
        var suppressAggregateUpdate = e.Action == NotifyCollectionChangedAction.Reset || e.OldItems != null;
        // Handler presence is read once so the lists are only allocated when someone listens.
        var hasRemovedNotifications = SeriesRemoved != null;
        var hasAddedNotifications = SeriesAdded != null;

        if (e.Action == NotifyCollectionChangedAction.Reset)
        {
            if (hasRemovedNotifications)
            {
                removedSeries = new List<CartesianSeries>();
            }
            // Reset carries no OldItems, so every CartesianSeries logical child is detached.
            // ToList takes a snapshot first because DetachSeries removes from LogicalChildren, and
            // changing a collection while enumerating it throws.
            foreach (var series in LogicalChildren.OfType<CartesianSeries>().ToList())
            {
                DetachSeries(series);
                removedSeries?.Add(series);
            }
        }
        else if (e.OldItems != null)
        {
            if (hasRemovedNotifications)
            {
                removedSeries = new List<CartesianSeries>(e.OldItems.Count);
            }
            foreach (CartesianSeries series in e.OldItems)
            {
                DetachSeries(series);
                removedSeries?.Add(series);
            }
        }

        if (e.NewItems != null)
        {
            // Without a deferred list, the else branch at the bottom of the loop raises
            // SeriesAdded immediately.
            if (suppressAggregateUpdate && (hasAddedNotifications || hasRemovedNotifications))
            {
                addedSeries = new List<CartesianSeries>(e.NewItems.Count);
            }

            // New series take ZOrder from their insertion index. For example, inserting two series
            // at index 3 gives them 3 and 4.
            int zOrder = e.NewStartingIndex;
            foreach (CartesianSeries series in e.NewItems)
            {
                // Mirrors DetachSeries: subscribe, set the owner, set the logical parent, then add
                // to LogicalChildren.
                series.PropertyChanged += OnSeriesPropertyChanged;
                series.OwnerChart = this;
                series.ZOrder = zOrder++;
                ((ISetLogicalParent)series).SetParent(this);
                LogicalChildren.Add(series);

                if (addedSeries != null)
                {
                    addedSeries.Add(series);
                }
                else
                {
                    SeriesAdded?.Invoke(this, new SeriesChangedEventArgs(series));
                }
            }
        }

        // Recounted from scratch over the whole collection, and every BarSeries or
        // PictorialBarSeries counts whatever its visibility. Two bar series and one line series
        // give 2.
        VisibleRowCount = 0;
        foreach (CartesianSeries series in Series2)
        {
            if (series is BarSeries or PictorialBarSeries)
            {
                VisibleRowCount++;
            }
        }

        // The full invalidation runs before any deferred events, so handlers see a chart whose
        // caches are already reset. Unlike the Move path, this one also calls ResetZoom2.
        IsSecondaryRangeCached = false;
        CachedBounds = null;
        CachedAutoRange = null;
        ResetZoom2();
        Trackball?.ClearCache();
        InvalidateLegendItems();
        SyncRangeSelectors();
        RequestUpdate();

        // Removed events are raised before added events.
        if (removedSeries != null)
        {
            foreach (var series in removedSeries)
            {
                SeriesRemoved?.Invoke(this, new SeriesChangedEventArgs(series));
            }
        }

        if (addedSeries != null)
        {
            foreach (var series in addedSeries)
            {
                SeriesAdded?.Invoke(this, new SeriesChangedEventArgs(series));
            }
        }
    }

    /// <summary>
    /// Undoes the attach steps in the same order, so the chart stops reacting to the series and no
    /// longer owns it as a logical child.
    /// </summary>
    private void DetachSeries(CartesianSeries series)
    {
        series.PropertyChanged -= OnSeriesPropertyChanged;
        series.OwnerChart = null;
        ((ISetLogicalParent)series).SetParent(null);
        LogicalChildren.Remove(series);

        // Detach any technical indicator referencing the removed series
        foreach (var ti in TechnicalIndicators)
        {
            // Matching is by reference, and any number of indicators can point at the same series.
            // Each one loses its target rather than being removed.
            if (ReferenceEquals(ti.TargetSeries, series))
            {
                ti.TargetSeries = null;
            }
        }
    }

    /// <summary>
    /// Invalidates every indicator's data, then does the same reset as a series property change,
    /// except that legend items are left as they are.
    /// </summary>
    internal void RefreshAllIndicators()
    {
        RefreshIndicators(null);
        IsSecondaryRangeCached = false;
        CachedBounds = null;
        CachedAutoRange = null;
        ResetZoom2();
        Trackball?.ClearCache();
        SyncRangeSelectors();
        RequestUpdate();
    }

    /// <summary>
    /// Any property change on an attached series resets the caches and the zoom. Only indicators
    /// targeting that series are invalidated, but a sender that is not a CartesianSeries becomes
    /// null and so invalidates every indicator.
    /// </summary>
    private void OnSeriesPropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
    {
        RefreshIndicators(sender as CartesianSeries);

        IsSecondaryRangeCached = false;
        CachedBounds = null;
        CachedAutoRange = null;
        ResetZoom2();
        Trackball?.ClearCache();
        InvalidateLegendItems();
        SyncRangeSelectors();
        RequestUpdate();
    }

    /// <summary>
    /// A null series means every indicator. Otherwise only indicators whose TargetSeries is that
    /// exact instance are invalidated.
    /// </summary>
    private void RefreshIndicators(CartesianSeries? series = null)
    {
        foreach (var indicator in TechnicalIndicators)
        {
            if (series == null || ReferenceEquals(indicator.TargetSeries, series))
            {
                indicator.InvalidateData();
            }
        }
    }

    /// <summary>
    /// Runs at the start of Render, before ComputeDataBounds, so a visible indicator with custom
    /// bounds forces the data bounds to be recomputed in the same frame. CachedAutoRange is kept.
    /// </summary>
    private void ApplyIndicatorChanges()
    {
        var invalidated = false;
        foreach (var indicator in TechnicalIndicators)
        {
            if (indicator.IsVisible)
            {
                // The non-short-circuiting |= calls UsesCustomBounds on every visible indicator,
                // even after one has already returned true.
                invalidated |= indicator.UsesCustomBounds();
            }
        }
        if (invalidated)
        {
            IsSecondaryRangeCached = false;
            CachedBounds = null;
        }
    }

    /// <summary>
    /// Called when axis property or zoom related properties change.
    /// </summary>
    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        // Replacing any of the three axes discards every range and bound derived from the old
        // axis. OnAxisAssigned is given both the old and the new axis.
        if (change.Property == VerticalAxisProperty || change.Property == HorizontalAxisProperty ||
            change.Property == SecondaryVerticalAxisProperty)
        {
            IsSecondaryRangeCached = false;
            CachedBounds = null;
            CachedAutoRange = null;
            Trackball?.ClearCache();
            OnAxisAssigned(change.OldValue, change.NewValue);
            SyncRangeSelectors();
        }

        // Zoom and selector settings only rebuild the range selectors. Cached data bounds stay
        // valid.
        if (change.Property == IsZoomEnabledProperty ||
            change.Property == ZoomModeProperty ||
            change.Property == ShowRangeSelectorProperty)
        {
            UpdateRangeSelectors();
        }
    }

    /// <summary>
    /// Temporarily suppresses expensive chart invalidation while updating multiple series or values.
    /// </summary>
    public void SuspendUpdates()
    {
        // A nesting counter: two SuspendUpdates calls need two ResumeUpdates calls before drawing
        // resumes.
        RenderPassCount++;
    }

    /// <summary>
    /// Resumes chart invalidation after a matching <see cref="SuspendUpdates"/> call.
    /// </summary>
    public void ResumeUpdates()
    {
        // Extra ResumeUpdates calls leave the counter at zero instead of making it negative.
        if (RenderPassCount > 0)
            RenderPassCount--;

        // Invalidates only if something asked for an update while suspended. For example, Suspend,
        // three RequestUpdate calls, then Resume give a single InvalidateVisual.
        if (RenderPassCount == 0 && IsUpdatingLayout)
        {
            IsUpdatingLayout = false;
            InvalidateVisual();
        }
    }

    /// <summary>
    /// Gets a value indicating whether chart invalidation is currently suspended.
    /// </summary>
    public bool IsUpdateSuspended => RenderPassCount > 0;

    /// <summary>
    /// Requests a visual update and defers invalidations while <see cref="IsUpdateSuspended"/> is true.
    /// </summary>
    public void RequestUpdate()
    {
        // While suspended, the request is only recorded in IsUpdatingLayout, and the last matching
        // ResumeUpdates acts on it.
        if (RenderPassCount > 0)
        {
            IsUpdatingLayout = true;
            return;
        }

        InvalidateVisual();
    }

    internal override void RequestChartUpdate()
    {
        RequestUpdate();
    }

    /// <summary>
    /// Called on measure pass.
    /// </summary>
    protected override Size MeasureOverride(Size availableSize)
    {
        var desiredSize = base.MeasureOverride(availableSize);
        // Range selectors are measured against the full available size, not the size left after
        // the chart content.
        MeasureRangeSelectors(availableSize);

        return desiredSize;
    }

    /// <summary>
    /// Called on arrange pass.
    /// </summary>
    protected override Size ArrangeOverride(Size finalSize)
    {
        // The selector strips are taken off the right and bottom before the chart content is
        // arranged. For example, 600x400 with selector spaces of 50 and 40 gives 550x360. Each
        // side is clamped at zero.
        var innerSize = new Size(Math.Max(0, finalSize.Width - VerticalSelectorSpace),
            Math.Max(0, finalSize.Height - HorizontalSelectorSpace));

        base.ArrangeOverride(innerSize);

        var plotAreaBounds = CalculatePlotArea(new Rect(innerSize));
        // Render reuses this rectangle so that it does not repeat the label measurements done
        // here.
        LastPlotBounds = plotAreaBounds;
        ArrangeRangeSelectors(innerSize, plotAreaBounds);

        // The full size is returned because the selectors fill the reserved strips outside
        // innerSize.
        return finalSize;
    }

    /// <summary>
    /// Called on rendering update.
    /// </summary>
    public override void Render(DrawingContext context)
    {
        // The diagnostics scope is disposed when Render exits, including the early returns.
        using var _ = BeginRenderDiagnosticsScope(context);

        base.Render(context);

        // Hit regions from the previous frame are dropped, even when this frame returns early.
        HitRegions.Clear();

        var containerBounds = new Rect(Bounds.Size);
        if (containerBounds.Width <= 0 || containerBounds.Height <= 0)
        {
            return;
        }

        // Must run before ComputeDataBounds so that an indicator with custom bounds is honoured in
        // this frame.
        ApplyIndicatorChanges();

        // Same inner area as ArrangeOverride, so the title and legend stay out of the selector
        // strips.
        var innerBounds = new Rect(containerBounds.X, containerBounds.Y,
            Math.Max(0, containerBounds.Width - VerticalSelectorSpace),
            Math.Max(0, containerBounds.Height - HorizontalSelectorSpace));

        // Falls back to measuring here when no arrange has produced a positive rectangle yet, for
        // example on the first frame.
        var plotAreaBounds = LastPlotBounds.Width > 0 && LastPlotBounds.Height > 0
            ? LastPlotBounds
            : CalculatePlotArea(innerBounds);

        if (!string.IsNullOrEmpty(Title))
        {
            DrawTitle(context, innerBounds);
        }

        DrawPlotAreaBackground(context, plotAreaBounds);

        var dataBounds = ComputeDataBounds();
        var allCategories = dataBounds.Items;
        var minValue = dataBounds.Minimum;
        var maxValue = dataBounds.Maximum;

        // With no category items and a horizontal extent whose end (Padding) is zero and start
        // (Spacing) is not below it, only the title and background are drawn. Spacing 0 and
        // Padding 0 is such a case.
        if (allCategories.Count == 0 && dataBounds.Padding <= dataBounds.Spacing && dataBounds.Padding == 0)
        {
            return;
        }

        var (niceMin, niceMax, valueStep) = GetVerticalRange(minValue, maxValue);

        var isContinuous = IsHorizontalContinuous();

        double plotMinX, plotMaxX, plotXStep;
        // Category axes always step by one. The start is Spacing and the end comes from
        // GetClampedMaxValue over the items and Padding.
        if (!isContinuous)
        {
            var minX = dataBounds.Spacing;
            var maxX = GetClampedMaxValue(allCategories, dataBounds.Padding);
            plotXStep = 1d;
            plotMaxX = maxX;
            plotMinX = minX;
        }
        else
        {
            (plotMinX, plotMaxX, plotXStep) = GetHorizontalRange(dataBounds.Spacing, dataBounds.Padding);
        }

        // Zoom or user overrides replace the computed limits. Every drawing call below uses these
        // reserved values, not the raw nice range.
        var reservedNiceMin = MinYOverride.GetValueOrDefault(niceMin);
        var reservedNiceMax = MaxYOverride.GetValueOrDefault(niceMax);

        var (secondaryMin, secondaryMax, secondaryStep) = GetSecondaryNiceRange();

        var reservedPlotMinX = MinXOverride.GetValueOrDefault(plotMinX);
        var reservedPlotMaxX = MaxXOverride.GetValueOrDefault(plotMaxX);
        var labelMinX = reservedPlotMinX;
        var labelMaxX = reservedPlotMaxX;

        // Labels on a continuous axis use, in order of precedence: the override, the axis's own
        // Minimum or Maximum, then the data extent. DateTime limits are converted to ticks so
        // every value shares one unit.
        if (isContinuous)
        {
            switch (HorizontalAxis)
            {
                case DateTimeAxis dateTimeAxis:
                    labelMinX = MinXOverride ?? dateTimeAxis.Minimum?.Ticks ?? dataBounds.Spacing;
                    labelMaxX = MaxXOverride ?? dateTimeAxis.Maximum?.Ticks ?? dataBounds.Padding;
                    break;
                case LogarithmicAxis logarithmicAxis:
                    labelMinX = MinXOverride ?? logarithmicAxis.Minimum ?? dataBounds.Spacing;
                    labelMaxX = MaxXOverride ?? logarithmicAxis.Maximum ?? dataBounds.Padding;
                    break;
                case NumericalAxis numericalAxis:
                    labelMinX = MinXOverride ?? numericalAxis.Minimum ?? dataBounds.Spacing;
                    labelMaxX = MaxXOverride ?? numericalAxis.Maximum ?? dataBounds.Padding;
                    break;
            }
        }

        var reservedValueStep = valueStep;
        if (MinYOverride.HasValue || MaxYOverride.HasValue)
        {
            // Once the vertical range is overridden, the original step no longer fits, so a new
            // one is computed for about five intervals across the overridden span.
            reservedValueStep = NumericalAxis.CalculateNiceStep(reservedNiceMax - reservedNiceMin, 5);
        }

        var reservedXStep = plotXStep;
        // The X step is only recomputed for a numerical horizontal axis. A category axis keeps its
        // step of one.
        if ((MinXOverride.HasValue || MaxXOverride.HasValue) && HorizontalAxis is NumericalAxis)
        {
            reservedXStep = NumericalAxis.CalculateNiceStep(reservedPlotMaxX - reservedPlotMinX, 5);
        }

        // The plot area clip is enlarged by this padding so that markers sitting on the plot edge
        // are not cut off.
        var markerPadding = CalculateMarkerPadding();

        var pointCount = GetPointCount(allCategories, dataBounds.Padding);

        // Ticks are computed once and shared by the grid lines and the axis labels so the two line
        // up.
        var verticalLabelValues = GetVerticalTicks(reservedNiceMin, reservedNiceMax, reservedValueStep);

        // Calculate horizontal axis label values (for continuous axes)
        var horizontalLabelValues = isContinuous
            ? GenerateLabelPoints(reservedPlotMinX, reservedPlotMaxX, reservedXStep, CalculateTickCount(plotAreaBounds), labelMinX, labelMaxX)
            : null;

        // Calculate secondary axis label values
        var secondaryLabelValues = SecondaryVerticalAxis != null && SecondaryVerticalAxis.IsVisible
            ? GenerateTicks(SecondaryVerticalAxis, secondaryMin, secondaryMax, secondaryStep)
            : Array.Empty<double>();

        // Layer order from back to front: rear plot bands, grid lines, scale breaks, rear
        // annotations, series, visible indicators, front annotations, front plot bands, selection
        // overlays. All of them are clipped to the padded plot area.
        using (context.PushClip(plotAreaBounds.Inflate(markerPadding)))
        {
            DrawPlotBands(context, plotAreaBounds, pointCount, reservedNiceMin, reservedNiceMax, reservedPlotMinX, reservedPlotMaxX, false);

            DrawGridLines(context, plotAreaBounds, allCategories, reservedNiceMin, reservedNiceMax, reservedValueStep,
                reservedPlotMinX, reservedPlotMaxX, reservedXStep, labelMinX, labelMaxX, verticalLabelValues, horizontalLabelValues);

            DrawScaleBreaks(context, plotAreaBounds, reservedNiceMin, reservedNiceMax, reservedPlotMinX, reservedPlotMaxX);

            RenderAnnotations(context, plotAreaBounds, reservedPlotMinX, reservedPlotMaxX, reservedNiceMin, reservedNiceMax, true, false);

            RenderAllSeries(context, plotAreaBounds, allCategories, reservedNiceMin, reservedNiceMax, reservedPlotMinX, reservedPlotMaxX, secondaryMin, secondaryMax);

            foreach (var indicator in TechnicalIndicators)
            {
                if (indicator.IsVisible)
                {
                    indicator.Render(context, plotAreaBounds);
                }
            }

            RenderAnnotations(context, plotAreaBounds, reservedPlotMinX, reservedPlotMaxX, reservedNiceMin, reservedNiceMax, false, true);

            DrawPlotBands(context, plotAreaBounds, pointCount, reservedNiceMin, reservedNiceMax, reservedPlotMinX, reservedPlotMaxX, true);

            DrawFallbackSelectionOverlays(context);
        }

        // Axes, labels, titles and the legend are drawn after the clip is popped because they lie
        // outside the plot area.
        DrawAxesAndLabels(context, plotAreaBounds, allCategories, reservedNiceMin, reservedNiceMax, reservedValueStep,
            reservedPlotMinX, reservedPlotMaxX, reservedXStep, labelMinX, labelMaxX, secondaryMin, secondaryMax, secondaryStep,
            verticalLabelValues, secondaryLabelValues, horizontalLabelValues);

        DrawAxisTitles(context, plotAreaBounds, innerBounds);

        if (ShowLegend && LegendPosition != LegendPosition.Floating)
        {
            DrawLegend(context, innerBounds, plotAreaBounds);
        }

        // The rubber-band zoom rectangle is drawn above the axes with a translucent fill and a
        // one-pixel outline, and only while it has a positive size.
        if (IsRangeSelecting && SelectionRect.Width > 0 && SelectionRect.Height > 0)
        {
            context.DrawRectangle(
                SolidBrushCache.GetSolidBrush(Color.FromArgb(40, 0, 120, 215), 1d),
                PenCache.GetPen(Brushes.DodgerBlue, 1d, null, PenLineCap.Flat, PenLineJoin.Miter),
                SelectionRect);
        }

        // The crosshair is drawn only while its point lies inside the plot area. The trackball is
        // drawn afterwards, so it ends up on top of everything.
        if (CrosshairMode != CrosshairMode.None && CrosshairPosition2.HasValue && plotAreaBounds.Contains(CrosshairPosition2.Value))
        {
            DrawCrosshair(context, plotAreaBounds, CrosshairPosition2.Value, allCategories,
                reservedNiceMin, reservedNiceMax, reservedPlotMinX, reservedPlotMaxX);
        }

        Trackball?.Render(context, plotAreaBounds);
    }

    /// <summary>
    /// Left and top are offsets from the origin, while right and bottom are absolute edge
    /// coordinates. For example, in 500x300 with a 35 px label column, no title, a 25 px label row,
    /// no overhang and no legend, the result is Rect(35, 10, 445, 265). The bounds position is
    /// ignored.
    /// </summary>
    internal Rect CalculatePlotArea(Rect bounds)
    {
        var calculationStart = BeginAxisMeasureDiagnostics();
        // Left margin adapts to the vertical axis label width.
        // Keep a small fallback when the axis labels are hidden.
        var maxLabelWidth = MeasureVerticalAxisWidth();
        // The 40 px fallback covers a missing axis, a hidden axis and hidden labels.
        var leftMargin = VerticalAxis is not { IsVisible: true } || !(VerticalAxis?.ShowLabels ?? true)
            ? 40
            : maxLabelWidth;

        // Top margin leaves room for the title
        var topMargin = string.IsNullOrEmpty(Title) ? 10d : 30d;

        // Right margin keeps base padding unless secondary axis is enabled.
        var rightMargin = bounds.Width - 20;

        // Bottom margin adapts to axis label height
        var labelHeight = MeasureHorizontalAxisSize();
        var bottomMargin = bounds.Height - labelHeight;

        // Horizontal labels that hang past the first or last tick widen the left and right margins
        // by that amount.
        var (outerLeft, outerRight) = MeasureEdgeLabelOverhang();
        // Only the label measurements are timed. The legend and padding adjustments below are not
        // included.
        RecordAxisMeasureElapsedSince(calculationStart);
        leftMargin += outerLeft;
        rightMargin -= outerRight;

        // Compensate for axis title protruding into the margin area
        if (VerticalAxis is { IsVisible: true } && VerticalAxis.Title != null)
            leftMargin += 20;

        // Reserve space for legend
        if (ShowLegend && LegendPosition != LegendPosition.Floating)
        {
            // Legend space is fixed: 80 px at the sides, 25 px at the top or bottom.
            switch (LegendPosition)
            {
                case LegendPosition.Right:
                    rightMargin -= 80;
                    break;
                case LegendPosition.Left:
                    leftMargin += 80;
                    break;
                case LegendPosition.Top:
                    topMargin += 25;
                    break;
                case LegendPosition.Bottom:
                    bottomMargin -= 25;
                    break;
            }
        }

        var markerPadding = CalculateMarkerPadding();

        // Each margin is raised to at least the marker padding. For example, with a width of 500,
        // a right edge at 495 and padding 8, the right edge moves to 492.
        if (topMargin < markerPadding)
        {
            topMargin = markerPadding;
        }

        if (bounds.Width - rightMargin < markerPadding)
        {
            rightMargin = bounds.Width - markerPadding;
        }

        if (leftMargin < markerPadding)
        {
            leftMargin = markerPadding;
        }

        if (bounds.Height - bottomMargin < markerPadding)
        {
            bottomMargin = bounds.Height - markerPadding;
        }

        // Secondary axis space is taken after the marker clamp, so the clamp never absorbs it: 40
        // px, plus 20 px when the axis has a title.
        if (SecondaryVerticalAxis != null && SecondaryVerticalAxis.IsVisible)
        {
            rightMargin -= 40;
            if (SecondaryVerticalAxis.Title != null)
            {
                rightMargin -= 20;
            }
        }

        // A crowded or tiny control yields a zero-sized rectangle instead of a negative one.
        return new Rect(leftMargin, topMargin,
            Math.Max(0, rightMargin - leftMargin),
            Math.Max(0, bottomMargin - topMargin));
    }

    /// <inheritdoc/>
    protected override Rect GetPlotAreaContentBounds(Rect bounds)
    {
        return CalculatePlotArea(bounds);
    }

    /// <inheritdoc/>
    protected override IReadOnlyList<ChartLegendItem> GetLegendItemsCore()
    {
        // While IsPointerCaptured is true, the list built last time is returned unchanged.
        // InvalidateLegendItems clears the flag so that the next call rebuilds it.
        if (IsPointerCaptured)
        {
            return legendItemsSnapshot;
        }

        legendItemsSnapshot.Clear();
        legendItemsSnapshot.AddRange(base.GetLegendItemsCore());

        // Indicator items are numbered after the series. With three series and two indicators,
        // they get 3 and 4, and each indicator uses one number however many items it returns.
        var indicatorZIndex = Series.Count;
        foreach (var indicator in TechnicalIndicators)
        {
            foreach (var item in indicator.GetLegendItems(indicatorZIndex))
            {
                legendItemsSnapshot.Add(item);
            }

            indicatorZIndex++;
        }

        // The same list instance is returned every time, so a caller holding it will see it
        // cleared and refilled on the next rebuild.
        IsPointerCaptured = true;
        return legendItemsSnapshot;
    }

    /// <inheritdoc/>
    protected override void InvalidateLegendItems()
    {
        base.InvalidateLegendItems();
        IsPointerCaptured = false;
    }

    /// <summary>
    /// Defines how the crosshair is rendered: <see cref="Controls.Charts.CrosshairMode.None"/>,
    /// <see cref="Controls.Charts.CrosshairMode.Vertical"/>, <see cref="Controls.Charts.CrosshairMode.Horizontal"/>, or <see cref="Controls.Charts.CrosshairMode.Both"/>.
    /// </summary>
    public CrosshairMode CrosshairMode
    {
        get => GetValue(CrosshairModeProperty);
        set => SetValue(CrosshairModeProperty, value);
    }

    /// <summary>
    /// Gets or sets the stroke brush for the crosshair line. Falls back to <see cref="Avalonia.Media.Brushes.DimGray"/> when not set.
    /// </summary>
    public IBrush CrosshairStroke
    {
        get => GetValue(CrosshairStrokeProperty);
        set => SetValue(CrosshairStrokeProperty, value);
    }

    /// <summary>
    /// Gets or sets the stroke thickness of the crosshair line in DIPs.
    /// </summary>
    public double CrosshairStrokeThickness
    {
        get => GetValue(CrosshairStrokeThicknessProperty);
        set => SetValue(CrosshairStrokeThicknessProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether axis labels are drawn when the crosshair is visible.
    /// </summary>
    public bool ShowCrosshairLabels
    {
        get => GetValue(ShowCrosshairLabelsProperty);
        set => SetValue(ShowCrosshairLabelsProperty, value);
    }

    /// <summary>
    /// Gets or sets the background brush of the crosshair axis labels.
    /// </summary>
    public IBrush CrosshairLabelBackground
    {
        get => GetValue(CrosshairLabelBackgroundProperty);
        set => SetValue(CrosshairLabelBackgroundProperty, value);
    }

    /// <summary>
    /// Gets or sets the text brush of the crosshair axis labels. Falls back to <see cref="Avalonia.Media.Brushes.White"/> when not set.
    /// </summary>
    public IBrush CrosshairLabelForeground
    {
        get => GetValue(CrosshairLabelForegroundProperty);
        set => SetValue(CrosshairLabelForegroundProperty, value);
    }

    /// <summary>
    /// Gets or sets the font size of the crosshair axis labels.
    /// </summary>
    public double CrosshairLabelFontSize
    {
        get => GetValue(CrosshairLabelFontSizeProperty);
        set => SetValue(CrosshairLabelFontSizeProperty, value);
    }

    /// <summary>
    /// Gets or sets the dash style of the crosshair line.
    /// </summary>
    public DashStyle CrosshairDashStyle
    {
        get => GetValue(CrosshairDashStyleProperty);
        set => SetValue(CrosshairDashStyleProperty, value);
    }

    /// <summary>
    /// Read-only internal view of CrosshairPosition2.
    /// </summary>
    internal Point? CrosshairPosition => CrosshairPosition2;

    internal void DrawCrosshair(DrawingContext context, Rect bounds, Point point,
        List<object> categories, double minValue, double maxValue,
        double minX = 0d, double maxX = 0d)
    {
        // A null category list is treated as empty, so the category branch falls through to the
        // numeric inverse mapping.
        categories ??= new List<object>();

        // Unset stroke, dash and label brushes fall back to fixed defaults. The pen comes from
        // PenCache instead of being created on every pointer move.
        var stroke = CrosshairStroke ?? Brushes.DimGray;
        var dashStyle = CrosshairDashStyle ?? DefaultCrosshairDash;
        var pen = PenCache.GetPen(stroke, CrosshairStrokeThickness, dashStyle, PenLineCap.Flat, PenLineJoin.Miter);

        var typeface = CachedTypeface;
        var labelBg = CrosshairLabelBackground ?? DefaultCrosshairBrush;
        var labelFg = (IBrush?)CrosshairLabelForeground ?? Brushes.White;
        var labelFontSize = CrosshairLabelFontSize;

        // Each direction is drawn when its flag is set in CrosshairMode.
        if ((CrosshairMode & CrosshairMode.Vertical) == CrosshairMode.Vertical)
        {
            context.DrawLine(pen, new Point(point.X, bounds.Top), new Point(point.X, bounds.Bottom));

            if (ShowCrosshairLabels)
            {
                string xText;
                // The fraction across the plot width runs from 0 at the left edge to 1 at the
                // right edge.
                var xFraction = (point.X - bounds.Left) / bounds.Width;
                if (IsHorizontalNumeric() && maxX > minX)
                {
                    xText = GetCrosshairValueLabel(xFraction, minX, maxX);
                }
                else if (maxX >= minX && GetPointCount(categories, maxX) > 0)
                {
                    var categoryValue = minX + xFraction * (maxX - minX);
                    var categoryStart = (int)Math.Max(0, Math.Floor(minX));
                    var categoryEnd = (int)Math.Max(categoryStart, Math.Ceiling(maxX));
                    var snapped = Math.Clamp((int)Math.Round(categoryValue), categoryStart, categoryEnd);
                    var item = snapped < categories.Count ? categories[snapped] : (object)snapped;
                    xText = FormatLabelText(item, double.NaN);
                }
                else
                {
                    // Invert the horizontal mapping to get the exact value at the cursor position.
                    // For logarithmic axes the inverse goes through log-space interpolation.
                    var xTotal = maxX - minX + 1;
                    // Each slot is centred half a step in. For example, minX 0, maxX 9 and a
                    // fraction of 0.5 give xTotal 10 and a raw value of 4.5. On a log axis the
                    // same numbers give a log position of (5 - 0.5) / 9 = 0.5.
                    var rawValue = minX + xFraction * xTotal - 0.5;
                    if (HorizontalAxis is LogarithmicAxis logAxis && xTotal > 1)
                    {
                        var minimumLogPosition = (xFraction * xTotal - 0.5) / (xTotal - 1);
                        rawValue = logAxis.LogPositionToValue(minimumLogPosition, minX, maxX);
                    }
                    // Outside the axis range the label is left empty and nothing is drawn.
                    if (rawValue < minX || rawValue > maxX)
                    {
                        xText = string.Empty;
                    }
                    else
                    {
                        var step = NumericalAxis.CalculateNiceStep(maxX - minX, 5);
                        xText = FormatLabelText(rawValue, step);
                    }
                }

                if (!string.IsNullOrEmpty(xText))
                {
                    var ft = FormattedTextCache.GetFormattedText(xText, labelFontSize, labelFg, typeface);
                    // The label is centred under the line, just below the plot bottom, with 4 px
                    // of background on each side.
                    var lx = point.X - ft.Width / 2;
                    var ly = bounds.Bottom + 2;
                    context.DrawRectangle(labelBg, null, new Rect(lx - 4, ly, ft.Width + 8, ft.Height + 4));
                    context.DrawText(ft, new Point(lx, ly + 2));
                }
            }
        }

        if ((CrosshairMode & CrosshairMode.Horizontal) == CrosshairMode.Horizontal)
        {
            context.DrawLine(pen, new Point(bounds.Left, point.Y), new Point(bounds.Right, point.Y));

            if (ShowCrosshairLabels)
            {
                // Screen Y grows downwards, so the fraction is flipped: the top edge gives 1 and
                // the bottom edge gives 0.
                var yFraction = 1 - (point.Y - bounds.Top) / bounds.Height;
                var yVal = AxisPositionToValue(VerticalAxis, yFraction, minValue, maxValue);
                // The step sets how many decimals the label shows, as it does for the axis ticks.
                var step = NumericalAxis.CalculateNiceStep(Math.Abs(maxValue - minValue), 5);
                DrawCrosshairLabel(context, bounds, point.Y, FormatAxisLabel(VerticalAxis, yVal, step), false, labelFontSize, labelFg, labelBg, typeface);

                // The secondary axis gets its own label on the right, worked out from its own nice
                // range at the same height.
                var secondAxis = SecondaryVerticalAxis;
                if (secondAxis != null && secondAxis.IsVisible)
                {
                    var secondaryRange = GetSecondaryNiceRange();
                    var secMin = secondaryRange.Item1;
                    var secMax = secondaryRange.Item2;
                    var secStep = secondaryRange.Item3;
                    var secVal = AxisPositionToValue(secondAxis, yFraction, secMin, secMax);
                    DrawCrosshairLabel(context, bounds, point.Y, FormatAxisLabel(secondAxis, secVal, secStep), true, labelFontSize, labelFg, labelBg, typeface);
                }
            }
        }
    }

    /// <summary>
    /// Left labels end 2 px before the plot's left edge but never start before x = 2. Right labels
    /// start hPadding past the right edge. For example, text 30 px wide with padding 4 is 38 px
    /// wide, so with a left edge at 50 it starts at x = 10. The label is centred vertically on
    /// pointY.
    /// </summary>
    private void DrawCrosshairLabel(DrawingContext context, Rect bounds, double pointY, string text,
        bool alignRight, double fontSize, IBrush fg, IBrush bg, Typeface typeface, double hPadding = 4)
    {
        if (string.IsNullOrEmpty(text)) return;
        var ft = FormattedTextCache.GetFormattedText(text, fontSize, fg, typeface);
        var w = ft.Width + hPadding * 2;
        var lx = alignRight ? bounds.Right + hPadding : Math.Max(2, bounds.Left - w - 2);
        var ly = pointY - ft.Height / 2;
        context.DrawRectangle(bg, null, new Rect(lx - hPadding, ly - hPadding / 2, w, ft.Height + hPadding));
        context.DrawText(ft, new Point(lx, ly));
    }

    /// <summary>
    /// NaN and infinities give an empty label, which DrawCrosshairLabel skips. A numerical axis
    /// without LabelFormat uses step-based formatting, and without any axis the value is shown as
    /// "N2".
    /// </summary>
    private string FormatAxisLabel(ChartAxis? axis, double value, double step)
    {
        if (!double.IsFinite(value))
        {
            return string.Empty;
        }

        if (axis is NumericalAxis && string.IsNullOrEmpty(axis.LabelFormat))
        {
            return FormatAxisValue(value, step);
        }

        return axis?.FormatLabel(value) ?? value.ToString("N2");
    }

    private string GetCrosshairValueLabel(double positionRatio, double minValue, double maxValue)
    {
        // A pointer outside the plot width gives an empty label.
        if (positionRatio < 0 || positionRatio > 1)
        {
            return string.Empty;
        }

        var value = HorizontalNormalizedPositionToValue(positionRatio, minValue, maxValue);
        if (double.IsNaN(value) || double.IsInfinity(value))
        {
            return string.Empty;
        }

        // On a DateTime axis the value is read as ticks and passed through ToTicksClamped before
        // being turned into a DateTime, whose constructor throws for ticks outside its range.
        var labelValue = HorizontalAxis is DateTimeAxis
            ? (object)new DateTime(ToTicksClamped(value))
            : value;
        var step = NumericalAxis.CalculateNiceStep(maxValue - minValue, 5);
        return FormatLabelText(labelValue, step);
    }

    /// <summary>
    /// A single-slot cache keyed on family, style and weight, rebuilt only when one of them
    /// differs. A null axis uses the default font. Calling it alternately for axes with different
    /// fonts rebuilds it on every call.
    /// </summary>
    private Typeface GetAxisTypeface(ChartAxis? axis)
    {
        var fontFamily = axis?.FontFamily ?? FontFamily.Default;
        var fontStyle = axis?.FontStyle ?? FontStyle.Normal;
        var fontWeight = axis?.FontWeight ?? FontWeight.Normal;
        if (!IsLabelTypefaceCached ||
            !Equals(LabelFontFamily, fontFamily) ||
            LabelFontStyle != fontStyle ||
            LabelFontWeight != fontWeight)
        {
            LabelFontFamily = fontFamily;
            LabelFontStyle = fontStyle;
            LabelFontWeight = fontWeight;
            CachedLabelTypeface = new Typeface(fontFamily, fontStyle, fontWeight);
            IsLabelTypefaceCached = true;
        }

        return CachedLabelTypeface!.Value;
    }

    /// <summary>
    /// Keeps its own cache fields, separate from GetAxisTypeface, so using one does not evict the
    /// other.
    /// </summary>
    private Typeface GetAxisLabelTypeface(ChartAxis? axis)
    {
        var fontFamily = axis?.FontFamily ?? FontFamily.Default;
        var fontStyle = axis?.FontStyle ?? FontStyle.Normal;
        var fontWeight = axis?.FontWeight ?? FontWeight.Normal;
        if (!IsTitleTypefaceCached ||
            !Equals(TitleFontFamily, fontFamily) ||
            TitleFontStyle != fontStyle ||
            TitleFontWeight != fontWeight)
        {
            TitleFontFamily = fontFamily;
            TitleFontStyle = fontStyle;
            TitleFontWeight = fontWeight;
            CachedTitleTypeface = new Typeface(fontFamily, fontStyle, fontWeight);
            IsTitleTypefaceCached = true;
        }

        return CachedTitleTypeface!.Value;
    }

    private double MeasureVerticalAxisWidth()
    {
        // Same 40 px fallback as CalculatePlotArea for a missing axis, hidden labels or a hidden
        // axis.
        if (VerticalAxis == null || !VerticalAxis.ShowLabels || !VerticalAxis.IsVisible)
            return 40;

        var dataBounds = ComputeDataBounds();
        dataBounds.Deconstruct2(out _, out var minValue, out var maxValue);

        // Sentinel extremes mean there is no data, so the fallback width is used instead of
        // measuring labels.
        if (minValue == double.MaxValue || maxValue == double.MinValue)
            return 40;

        // Uses the same range and tick functions as Render, but from raw data without the Y
        // overrides, so zoomed labels are measured against the unzoomed range.
        var (valueMin, valueMax, step) = GetVerticalRange(minValue, maxValue);

        var labelValues = GetVerticalTicks(valueMin, valueMax, step);

        // Measure all label texts and find the widest one
        var maxLabelWidth = 0d;
        var labelTypeface = GetAxisLabelTypeface(VerticalAxis);
        var fontSize = VerticalAxis.LabelFontSize;
        var foreground = VerticalAxis.LabelForeground ?? GetEffectiveLabelForeground();

        foreach (var value in labelValues)
        {
            var labelText = VerticalAxis.FormatLabel(value);
            // Follows the numeric rule in FormatAxisLabel so that the measured text matches the
            // drawn text.
            if (string.IsNullOrEmpty(VerticalAxis.LabelFormat) && VerticalAxis is NumericalAxis)
            {
                labelText = FormatAxisValue(value, step);
            }

            var tempText = FormattedTextCache.GetFormattedText(labelText, fontSize, foreground, labelTypeface);
            if (tempText.Width > maxLabelWidth)
                maxLabelWidth = tempText.Width;
        }

        var offset = VerticalAxis.ShowTickLines ? VerticalAxis.TickLineLength : 0d;
        // Widest label plus 15 px of spacing plus the tick length. For example, 28 px text with 5
        // px ticks gives 48.
        return maxLabelWidth + 15 + offset;
    }
}
