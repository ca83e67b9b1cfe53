using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Avalonia.LogicalTree;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.VisualTree;
using Avalonia.Threading;
using Avalonia.Markup.Xaml.Styling;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A chart type that plots series data on an X,Y axis grid with support for panning and zooming.
/// </summary>
public partial class CartesianChart : AxisGridPlotAreaChartBase
{
    /// <summary>
    /// Returns the normalized start position of the given view snapshot along the zoomed axis.
    /// </summary>
    private double GetZoomPosition(ViewSnapshot snapshot, ChartAxis? axis = null)
    {
        var bounds = ComputeDataBounds();
        // X takes precedence. When no single zoom axis is given, the X position is returned if the
        // snapshot has both X bounds.
        if (axis != VerticalAxis && snapshot.MinX.HasValue && snapshot.MaxX.HasValue)
        {
            var (start, end, _) = GetDataRange(bounds);
            var range = end - start;
            if (range > 0.0)
            {
                var ratio = IsHorizontalNumeric()
                    ? HorizontalValueToNormalizedPosition(snapshot.MinX.Value, start, end)
                    : (snapshot.MinX.Value - start) / range;
                return ClampToUnit(ratio);
            }
        }
        if (axis != HorizontalAxis && snapshot.MinY.HasValue && snapshot.MaxY.HasValue)
        {
            var (min, max, _) = GetVerticalRange(bounds.Minimum, bounds.Maximum);
            if (max > min)
            {
                var ratio = ValueToAxisPosition(VerticalAxis, snapshot.MinY.Value, min, max);
                return ClampToUnit(ratio);
            }
        }
        // Zero when the snapshot has no usable bounds for the requested axis or the range is
        // empty.
        return 0.0;
    }

    /// <summary>
    /// Clamps a ratio to the inclusive domain [0, 1].
    /// </summary>
    /// <param name="value">Ratio to clamp.</param>
    /// <returns>Safe normalized ratio for external consumers.</returns>
    private static double ClampToUnit(double value)
    {
        // Math.Clamp passes NaN through, so non-finite ratios are mapped to 0 explicitly.
        if (!double.IsFinite(value)) return 0.0;
        return Math.Clamp(value, 0.0, 1.0);
    }

    /// <summary>
    /// Retrieves the single axis that zooming applies to, or <c>null</c> when both or neither are zoomable.
    /// </summary>
    private ChartAxis? GetZoomAxis()
    {
        // Null means both axes, or neither, are zoomable.
        if (CanZoomX && !CanZoomY) return HorizontalAxis;
        if (CanZoomY && !CanZoomX) return VerticalAxis;
        return null;
    }

    /// <summary>
    /// Computes the horizontal data interval used for zoom-ratio calculations.
    /// </summary>
    private (double Start, double End, double Step) GetDataRange(DataBounds bounds)
    {
        if (IsHorizontalNumeric())
        {
            return GetHorizontalDataRange(bounds);
        }
        // Non-numeric horizontal axes use a step of 1, one per category slot.
        return (bounds.Spacing, GetClampedMaxValue(bounds.Items, bounds.Padding), 1.0);
    }

    /// <summary>
    /// Derives the visible numeric interval for the horizontal axis using its configured min/max and major step.
    /// </summary>
    private (double Start, double End, double Step) GetHorizontalDataRange(DataBounds bounds)
    {
        // Prefer axis-provided bounds and major step.
        double start = bounds.Spacing;
        double end = bounds.Padding;
        double step = NumericalAxis.CalculateNiceStep(Math.Abs(end - start), 5);

        if (HorizontalAxis is DateTimeAxis dateTime)
        {
            // Use the axis-controlled visible domain (minimum/maximum) as numeric ticks.
            start = dateTime.Minimum?.Ticks ?? bounds.Spacing;
            end = dateTime.Maximum?.Ticks ?? bounds.Padding;
            step = dateTime.MajorStep;
        }
        else if (HorizontalAxis is LogarithmicAxis logAxis)
        {
            start = logAxis.Minimum ?? bounds.Spacing;
            end = logAxis.Maximum ?? bounds.Padding;
            step = logAxis.MajorStep ?? logAxis.LogBase;
            // Logarithms need positive, finite bounds, so the axis bounds are dropped for the
            // generic range in other cases.
            if (!double.IsFinite(start) || !double.IsFinite(end) || start <= 0 || end <= 0)
                return GetHorizontalRange(bounds.Spacing, bounds.Padding);
        }
        else if (HorizontalAxis is NumericalAxis numericAxis)
        {
            start = numericAxis.Minimum ?? bounds.Spacing;
            end = numericAxis.Maximum ?? bounds.Padding;
            step = numericAxis.MajorStep ?? NumericalAxis.CalculateNiceStep(Math.Abs(end - start), 5);
        }

        if (!double.IsFinite(start) || !double.IsFinite(end))
            return GetHorizontalRange(bounds.Spacing, bounds.Padding);
        // Reversed bounds are swapped. A span under 1e-6 is widened to 1 unit, so later divisions
        // by the span stay finite; for example, 5..5 becomes 5..6.
        if (end < start) (start, end) = (end, start);
        if (Math.Abs(end - start) < 1e-6) end = start + 1;

        // Step falls back to a nice step whenever the axis step is missing, zero, negative or not
        // finite.
        if (!double.IsFinite(step) || step <= 0)
        {
            step = NumericalAxis.CalculateNiceStep(end - start, 5);
        }
        return (start, end, step);
    }

    /// <summary>
    /// Computes the new horizontal selection for a zoom step around the given focus position.
    /// </summary>
    private (double MinSelected, double MaxSelected) ComputeHorizontalZoomRange(
        double fullMin, double fullMax, double currentMin, double currentMax, double focus, double zoomFactor)
    {
        if (IsHorizontalNumeric())
        {
            return ComputeRangeFromRatios(
                fullMin,
                fullMax,
                currentMin,
                currentMax,
                focus,
                zoomFactor,
                2.0 / Math.Max(Math.Abs(fullMax - fullMin), 1.0),
                value => HorizontalValueToNormalizedPosition(value, fullMin, fullMax),
                ratio => HorizontalNormalizedPositionToValue(ratio, fullMin, fullMax));
        }

        // Category axes cannot zoom in past two category slots.
        return ComputeMinSpanRange(fullMin, fullMax, currentMin, currentMax, focus, zoomFactor, 2.0);
    }

    /// <summary>
    /// Computes the new vertical selection for a zoom step around the given focus position.
    /// </summary>
    private (double MinSelected, double MaxSelected) ComputeVerticalZoomRange(
        double fullMin, double fullMax, double currentMin, double currentMax, double focus, double zoomFactor)
    {
        return ComputeRangeFromRatios(
            fullMin,
            fullMax,
            currentMin,
            currentMax,
            focus,
            zoomFactor,
            0.01,
            value => ValueToAxisPosition(VerticalAxis, value, fullMin, fullMax),
            ratio => AxisPositionToValue(VerticalAxis, ratio, fullMin, fullMax));
    }

    private static (double MinSelected, double MaxSelected) ComputeMinSpanRange(
        double fullMin, double fullMax, double currentMin, double currentMax, double focus, double zoomFactor, double minSpan)
    {
        double span = currentMax - currentMin;
        // An empty or inverted current range restarts from the full range, with a span of at least
        // 1.
        if (span <= 0.0)
        {
            (currentMin, currentMax) = (fullMin, fullMax);
            span = Math.Max(1.0, currentMax - currentMin);
        }
        // New span is floored at minSpan first, then capped at the full span. So when minSpan is
        // larger than the data, the full span wins.
        double newSpan = span * zoomFactor;
        if (newSpan < minSpan) newSpan = minSpan;
        double fullSpan = fullMax - fullMin;
        if (newSpan > fullSpan) newSpan = fullSpan;

        // Anchor the current focus point at the slider's current focus position.
        double focusValue = currentMin + focus * span;
        double minSelected = focusValue - focus * newSpan;
        double maxSelected = focusValue + (1.0 - focus) * newSpan;
        ClampRangeWithin(fullMin, fullMax, newSpan, ref minSelected, ref maxSelected);

        return (minSelected, maxSelected);
    }

    private static (double MinSelected, double MaxSelected) ComputeRangeFromRatios(
        double fullMin, double fullMax, double selMin, double selMax,
        double w, double zoomFactor, double minSpan, Func<double, double> valToNorm, Func<double, double> normToVal)
    {
        // The zoom works in normalized axis positions, so logarithmic and date axes scale evenly
        // on screen. Out-of-range values are clamped to the axis first.
        double minRatio = Math.Clamp(valToNorm(selMin), 0, 1);

        double maxRatio = Math.Clamp(valToNorm(selMax), 0, 1);
        if (minRatio > maxRatio)
        {
            (minRatio, maxRatio) = (maxRatio, minRatio);
        }
        double currentSpan = maxRatio - minRatio;
        // A collapsed selection, with a span of 1e-6 or less, is treated as the full axis, so
        // zooming can recover from it.
        if (currentSpan <= 1e-6)
        {
            minRatio = 0.0;
            maxRatio = 1.0;
            currentSpan = 1.0;
        }

        // The new normalized span is kept between minSpan (capped to 1) and the whole axis. For
        // example, 0.2..0.6 with factor 0.5 gives 0.2. With w = 0.5 the focus is 0.4, which gives
        // 0.3..0.5.
        double appliedZoomFactor = Math.Clamp(currentSpan * zoomFactor, Math.Clamp(minSpan, 0.0, 1.0), 1);

        double focusRatio = minRatio + Math.Clamp(w, 0.0, 1.0) * currentSpan;
        double minSelected = focusRatio - w * appliedZoomFactor;
        double maxSelected = focusRatio + (1 - w) * appliedZoomFactor;

        ClampRangeToUnit(appliedZoomFactor, ref minSelected, ref maxSelected);

        return (normToVal(minSelected), normToVal(maxSelected));
    }

    private static (double MinSelected, double MaxSelected) ComputePannedRange(
        double min, double max, double shift, double extent, System.Func<double, double> valToNorm, System.Func<double, double> normToVal)
    {
        double minSelected = Math.Clamp(valToNorm(min), 0.0, 1.0);
        double maxSelected = Math.Clamp(valToNorm(max), 0.0, 1.0);
        if (minSelected > maxSelected)
        {
            (minSelected, maxSelected) = (maxSelected, minSelected);
        }
        double availableSpan = maxSelected - minSelected;
        // With no visible span or no extent there is nothing to scale by, so the input range is
        // returned unchanged.
        if (availableSpan <= 0.0 || extent <= 0.0)
        {
            return (min, max);
        }

        // Minimal pan: scale full-extent shift by current visible selection span.
        double shiftRatio = (shift / extent) * availableSpan;
        double newMin = minSelected + shiftRatio;
        double newMax = maxSelected + shiftRatio;
        ClampRangeToUnit(availableSpan, ref newMin, ref newMax);

        return (normToVal(newMin), normToVal(newMax));
    }

    private static (double MinSelected, double MaxSelected) ComputeSlicedRange(
        double min, double max, double startRatio, double endRatio, System.Func<double, double> valToNorm, System.Func<double, double> normToVal)
    {
        double minSelected = Math.Clamp(valToNorm(min), 0.0, 1.0);
        double maxSelected = Math.Clamp(valToNorm(max), 0.0, 1.0);
        if (minSelected > maxSelected)
        {
            (minSelected, maxSelected) = (maxSelected, minSelected);
        }
        double span = maxSelected - minSelected;
        // The ratios are relative to the current selection, not the whole axis. On 0.2..0.6,
        // slicing 0.25..0.75 gives 0.3..0.5.
        double newMin = minSelected + Math.Clamp(startRatio, 0.0, 1.0) * span;
        double newMax = minSelected + Math.Clamp(endRatio, 0.0, 1.0) * span;
        if (newMin > newMax)
        {
            (newMin, newMax) = (newMax, newMin);
        }
        return (normToVal(newMin), normToVal(newMax));
    }

    /// <summary>
    /// Shifts normalized [min, max] back inside [0, 1], limiting the span to the given span when needed.
    /// </summary>
    private static void ClampRangeToUnit(double span, ref double min, ref double max)
    {
        // The range is shifted rather than cut, so its span is kept when it fits. If the span
        // exceeds 1, both ends spill over, and the third check pins it to [0, min(1, span)]. For
        // example, -0.2..1.3 becomes 0..1.5, then -0.5..1, then 0..1.
        if (min < 0.0)
        {
            max -= min;
            min = 0.0;
        }
        if (max > 1.0)
        {
            min -= (max - 1.0);
            max = 1.0;
        }
        if (min < 0.0)
        {
            min = 0.0;
            max = Math.Min(1.0, span);
        }
    }

    private static void ClampRangeWithin(double lower, double upper, double span, ref double min, ref double max)
    {
        if (min < lower)
        {
            min = lower;
            max = Math.Min(upper, min + span);
        }
        if (max > upper)
        {
            max = upper;
            min = Math.Max(lower, max - span);
        }
        if (min < lower)
        {
            min = lower;
        }
    }

    /// <summary>
    /// Applies an absolute zoom to the specified min/max on the given axis.
    /// </summary>
    /// <param name="newMin">New minimum data value for the axis.</param>
    /// <param name="newMax">New maximum data value for the axis.</param>
    /// <param name="axis">
    /// The axis to zoom (<see cref="HorizontalAxis"/> zooms the X range,
    /// <see cref="VerticalAxis"/> zooms the Y range); other axes are ignored.
    /// </param>
    public void ZoomTo(double newMin, double newMax, ChartAxis axis)
    {
        var oldZoomFactor = CaptureZoomState();
        // Only the two primary axes change the overrides or add history. For any other axis,
        // selectors, redraw and ZoomChanged still run.
        if (axis == HorizontalAxis)
        {
            PushZoomHistory();
            MinXOverride = newMin;
            MaxXOverride = newMax;
        }
        else if (axis == VerticalAxis)
        {
            PushZoomHistory();
            MinYOverride = newMin;
            MaxYOverride = newMax;
        }

        SyncRangeSelectors();
        RequestUpdate();

        // Raise ZoomChanged event for observability
        RaiseZoomChanged(oldZoomFactor, axis);
    }

    /// <summary>
    /// Applies an absolute zoom to the specified min/max on both the horizontal and vertical axes
    /// simultaneously.
    /// </summary>
    /// <param name="minX">New minimum value for the horizontal axis.</param>
    /// <param name="maxX">New maximum value for the horizontal axis.</param>
    /// <param name="minY">New minimum value for the vertical axis.</param>
    /// <param name="maxY">New maximum value for the vertical axis.</param>
    /// <param name="addToHistory">
    /// Whether to save the current zoom state to history before applying the new zoom (default: true).
    /// </param>
    public void ZoomTo(double minX, double maxX, double minY, double maxY, bool addToHistory = true)
    {
        var oldZoomFactor = CaptureZoomState();
        // Callers restoring a view can pass false to avoid a history entry.
        if (addToHistory) PushZoomHistory();
        MinXOverride = minX;
        MaxXOverride = maxX;
        MinYOverride = minY;
        MaxYOverride = maxY;

        SyncRangeSelectors();
        RequestUpdate();

        // Raise ZoomChanged event for observability
        RaiseZoomChanged(oldZoomFactor, null);
    }

    /// <summary>
    /// Keeps optional range selectors synchronized with current chart state.
    /// </summary>
    private void SyncRangeSelectors()
    {
        if (HorizontalRangeSelector == null && SecondaryRangeSelector == null)
            return;

        if (IsRangeSelectorAttached)
            return;

        // The flag guards against re-entry: writing selector values raises PropertyChanged, and
        // OnRangeSelectorPropertyChanged ignores it while the flag is set, so values pushed here
        // are never read back as new overrides. The finally block clears it even if bounds
        // computation throws.
        IsRangeSelectorAttached = true;

        try
        {
            var bounds = ComputeDataBounds();
            var (yMin, yMax, _) = GetVerticalRange(bounds.Minimum, bounds.Maximum);
            var safeX = GetDataRange(bounds);

            var xMin = safeX.Start;
            var xMax = safeX.End;
            // A near-zero X span is widened to 1 so the selector domain is never empty.
            if (Math.Abs(xMax - xMin) < 0.0001)
            {
                xMax = xMin + 1.0;
            }

            if (!bounds.IsStacked)
            {
                ApplyRangeSelectorValues(0.0, 1.0, 0.0, 1.0);
                return;
            }

            ApplyRangeSelectorValues(
                xMin,
                xMax,
                yMin,
                yMax);
        }
        finally
        {
            IsRangeSelectorAttached = false;
        }
    }

    /// <summary>
    /// Extra height reserved below the plot area for the bottom range selector.
    /// </summary>
    private double HorizontalSelectorSpace => HorizontalRangeSelector is null
        ? 0.0
        : 40.0 + GetSelectorSpacing(HorizontalRangeSelector);

    /// <summary>
    /// Extra width reserved to the right of the plot area for the secondary range selector.
    /// </summary>
    private double VerticalSelectorSpace => SecondaryRangeSelector is null
        ? 0.0
        : 40.0 + GetSelectorSpacing(SecondaryRangeSelector);

    private static double GetSelectorSpacing(ChartRangeSelector selector)
    {
        // Extra space is needed only when half the grip plus 6 exceeds the 16-pixel label depth. A
        // 24-pixel grip gives 18 - 16 = 2. A 16-pixel grip gives 0.
        double offset = selector.GripSize / 2.0 + 6.0;
        double labelDepth = 16.0;
        return Math.Max(0.0, offset - labelDepth);
    }

    /// <summary>
    /// Shrinks the render area to leave room for the range selectors.
    /// </summary>
    private Rect GetContentBounds()
    {
        var bounds = new Rect(Bounds.Size);
        // Sizes are floored at 0 so a control smaller than the selector space still yields a valid
        // rect.
        return new Rect(bounds.X, bounds.Y, Math.Max(0, bounds.Width - VerticalSelectorSpace), Math.Max(0, bounds.Height - HorizontalSelectorSpace));
    }

    internal Rect GetPlotArea() =>
        CalculatePlotArea(GetContentBounds());

    /// <summary>
    /// True when a pointer event originated on a range selector, so the chart's
    /// pan/zoom input can be disabled while the user interacts with the selector.
    /// </summary>
    internal bool IsRangeSelectorPart(object? source)
    {
        // Ancestors are walked, so presses on a selector's template parts also count as the
        // selector.
        for (Visual? visual = source as Visual; visual != null; visual = visual.GetVisualParent())
        {
            if (ReferenceEquals(visual, HorizontalRangeSelector) || ReferenceEquals(visual, SecondaryRangeSelector))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Applies the selector theme and measures the range selector children.
    /// </summary>
    private void MeasureRangeSelectors(Size availableSize)
    {
        // Themes are applied before measuring so the selectors have their templates when measured.
        ApplySelectorTheme(HorizontalRangeSelector);
        ApplySelectorTheme(SecondaryRangeSelector);
        HorizontalRangeSelector?.Measure(availableSize);
        SecondaryRangeSelector?.Measure(availableSize);
    }

    /// <summary>
    /// Arranges range selectors below and to the right of the plot area. Each selector spans the
    /// plot area's extent plus its grip offset on both ends.
    /// </summary>
    private void ArrangeRangeSelectors(Size finalSize, Rect plotArea)
    {
        if (HorizontalRangeSelector != null)
        {
            // The selector is widened by the grip offset on each side so grips centred on the
            // track ends line up with the plot edges. PlotAreaOffset tells the selector where the
            // track starts.
            var offset = HorizontalRangeSelector.GripSize / 2.0 + 6.0;
            var rect = new Rect(plotArea.Left - offset, finalSize.Height + 8.0, plotArea.Width + offset * 2, 32.0);
            HorizontalRangeSelector.PlotAreaOffset = offset;
            HorizontalRangeSelector.Width = rect.Width;
            HorizontalRangeSelector.Arrange(rect);
        }
        if (SecondaryRangeSelector != null)
        {
            var offset = SecondaryRangeSelector.GripSize / 2.0 + 6.0;
            var rect = new Rect(finalSize.Width + 8.0, plotArea.Top - offset, 32.0, plotArea.Height + offset * 2);
            SecondaryRangeSelector.PlotAreaOffset = offset;
            SecondaryRangeSelector.Height = rect.Height;
            SecondaryRangeSelector.Arrange(rect);
        }
    }

    /// <summary>
    /// Attaches a range selector as a visual/logical child of this chart.
    /// </summary>
    private void AddRangeSelector(ChartRangeSelector selector)
    {
        ((ISetLogicalParent)selector).SetParent(this);
        VisualChildren.Add(selector);
        LogicalChildren.Add(selector);
    }

    /// <summary>
    /// Applies a <c>ControlTheme</c> found in the resource hierarchy to a range selector that has no theme yet.
    /// </summary>
    /// <param name="selector">The range selector to theme; ignored when <c>null</c>.</param>
    private void ApplySelectorTheme(ChartRangeSelector? selector)
    {
        if (selector == null) return;
        // An existing theme is never replaced. Only a resource keyed by the ChartRangeSelector
        // type is used.
        if (selector.Theme != null) return;

        if (!this.TryFindResource(typeof(ChartRangeSelector), out var resource)) return;
        if (resource is ControlTheme theme)
        {
            selector.Theme = theme;
        }
    }

    /// <summary>
    /// Detaches a range selector from this chart's visual/logical children.
    /// </summary>
    private void RemoveRangeSelector(ChartRangeSelector selector)
    {
        ((ISetLogicalParent)selector).SetParent(null);
        VisualChildren.Remove(selector);
        LogicalChildren.Remove(selector);
    }

    /// <summary>
    /// Creates or removes the optional range selectors according to the zoom configuration.
    /// </summary>
    private void UpdateRangeSelectors()
    {
        // A selector exists only while zoom is enabled, selectors are requested, and its own axis
        // is zoomable.
        bool showHorizontal = IsZoomEnabled && ShowRangeSelector && CanZoomX;
        bool showVertical = IsZoomEnabled && ShowRangeSelector && CanZoomY;

        if (showHorizontal)
        {
            if (HorizontalRangeSelector == null)
            {
                HorizontalRangeSelector = new ChartRangeSelector
                {
                    Orientation = Orientation.Horizontal,
                    Height = 32.0,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                };
                HorizontalRangeSelector.PropertyChanged += OnRangeSelectorPropertyChanged;
                HorizontalRangeSelector.RangeDragStarted += OnRangeDragStarted;
                AddRangeSelector(HorizontalRangeSelector);
            }
        }
        else if (HorizontalRangeSelector != null)
        {
            // Handlers are detached before removal so a removed selector can no longer change the
            // viewport.
            HorizontalRangeSelector.PropertyChanged -= OnRangeSelectorPropertyChanged;
            HorizontalRangeSelector.RangeDragStarted -= OnRangeDragStarted;
            RemoveRangeSelector(HorizontalRangeSelector);
            HorizontalRangeSelector = null;
        }

        if (showVertical)
        {
            if (SecondaryRangeSelector == null)
            {
                SecondaryRangeSelector = new ChartRangeSelector
                {
                    Orientation = Orientation.Vertical,
                    Width = 32.0,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Top,
                };
                SecondaryRangeSelector.PropertyChanged += OnRangeSelectorPropertyChanged;
                SecondaryRangeSelector.RangeDragStarted += OnRangeDragStarted;
                AddRangeSelector(SecondaryRangeSelector);
            }
        }
        else if (SecondaryRangeSelector != null)
        {
            SecondaryRangeSelector.PropertyChanged -= OnRangeSelectorPropertyChanged;
            SecondaryRangeSelector.RangeDragStarted -= OnRangeDragStarted;
            RemoveRangeSelector(SecondaryRangeSelector);
            SecondaryRangeSelector = null;
        }

        SyncRangeSelectors();
        InvalidateMeasure();
        RequestUpdate();
    }

    private void OnRangeDragStarted(object? sender, EventArgs e)
    {
        // A drag pushes exactly one history entry when it starts. The per-change handler below
        // adds none, so GoBackZoom returns to the view from before the whole drag.
        PushZoomHistory();
    }

    /// <summary>
    /// Applies selection changes made on a range selector to the chart viewport.
    /// </summary>
    private void OnRangeSelectorPropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
    {
        // Changes raised while SyncRangeSelectors is pushing values are ignored, so only user
        // edits reach the overrides.
        if (IsRangeSelectorAttached)
            return;

        // Grip size affects only layout, not the selected range.
        if (e.Property == ChartRangeSelector.GripSizeProperty)
        {
            InvalidateMeasure();
            RequestUpdate();
            return;
        }

        // Each change of either bound writes both overrides and raises ZoomChanged. A drag that
        // moves both bounds raises it twice.
        if (e.Property.Name == "SelectedMinimum" || e.Property.Name == "SelectedMaximum")
        {
            if (sender is ChartRangeSelector selector)
            {
                if (ReferenceEquals(selector, HorizontalRangeSelector))
                {
                    var previous = CaptureZoomState();
                    MinXOverride = selector.SelectedMinimum;
                    MaxXOverride = selector.SelectedMaximum;
                    RequestUpdate();
                    RaiseZoomChanged(previous, HorizontalAxis);
                    return;
                }
                if (ReferenceEquals(selector, SecondaryRangeSelector))
                {
                    var previous = CaptureZoomState();
                    MinYOverride = selector.SelectedMinimum;
                    MaxYOverride = selector.SelectedMaximum;
                    RequestUpdate();
                    RaiseZoomChanged(previous, VerticalAxis);
                }
            }
        }
    }

    /// <summary>
    /// Pushes the full data ranges and the current viewport into the range selectors.
    /// </summary>
    private void ApplyRangeSelectorValues(double xMin, double xMax, double yMin, double yMax)
    {
        // Inverted domains are swapped so the clamps below get a valid min and max. The converters
        // capture these swapped locals.
        if (xMin > xMax)
        {
            (xMin, xMax) = (xMax, xMin);
        }
        if (yMin > yMax)
        {
            (yMin, yMax) = (yMax, yMin);
        }

        // The counter stays raised for the whole update, and the finally block lowers it even if a
        // selector throws.
        RenderPassCount++;
        try
        {
            if (HorizontalRangeSelector != null)
            {
                // BeginUpdate and EndUpdate bracket the writes, and EndUpdate runs even on
                // failure.
                HorizontalRangeSelector.BeginUpdate();
                try
                {
                    HorizontalRangeSelector.Minimum = xMin;
                    HorizontalRangeSelector.Maximum = xMax;
                    // Category axes get no converters or keyboard step, so the selector uses its
                    // own mapping.
                    HorizontalRangeSelector.ValueToRatio = IsHorizontalNumeric()
                        ? value => HorizontalValueToNormalizedPosition(value, xMin, xMax)
                        : null;
                    HorizontalRangeSelector.RatioToValue = IsHorizontalNumeric()
                        ? ratio => HorizontalNormalizedPositionToValue(ratio, xMin, xMax)
                        : null;
                    HorizontalRangeSelector.KeyboardStepRatio = IsHorizontalNumeric()
                        ? GetHorizontalKeyboardStep(xMin, xMax)
                        : null;
                    // Missing overrides mean the full domain. Overrides are clamped into the
                    // domain, and a selection narrower than 1e-6 resets to the full domain.
                    double selectedMin = Math.Clamp(MinXOverride.GetValueOrDefault(xMin), xMin, xMax);
                    double selectedMax = Math.Clamp(MaxXOverride.GetValueOrDefault(xMax), xMin, xMax);
                    if (selectedMin >= selectedMax - 1e-6)
                    {
                        selectedMin = xMin;
                        selectedMax = xMax;
                    }
                    HorizontalRangeSelector.SelectedMinimum = selectedMin;
                    HorizontalRangeSelector.SelectedMaximum = selectedMax;
                }
                finally
                {
                    HorizontalRangeSelector.EndUpdate();
                }
            }

            if (SecondaryRangeSelector != null)
            {
                SecondaryRangeSelector.BeginUpdate();
                try
                {
                    SecondaryRangeSelector.Minimum = yMin;
                    SecondaryRangeSelector.Maximum = yMax;
                    SecondaryRangeSelector.ValueToRatio = value => ValueToAxisPosition(VerticalAxis, value, yMin, yMax);
                    SecondaryRangeSelector.RatioToValue = ratio => AxisPositionToValue(VerticalAxis, ratio, yMin, yMax);
                    SecondaryRangeSelector.KeyboardStepRatio = GetVerticalKeyboardStep(yMin, yMax);
                    double selectedMin = Math.Clamp(MinYOverride.GetValueOrDefault(yMin), yMin, yMax);
                    double selectedMax = Math.Clamp(MaxYOverride.GetValueOrDefault(yMax), yMin, yMax);
                    if (selectedMin >= selectedMax - 1e-6)
                    {
                        selectedMin = yMin;
                        selectedMax = yMax;
                    }
                    SecondaryRangeSelector.SelectedMinimum = selectedMin;
                    SecondaryRangeSelector.SelectedMaximum = selectedMax;
                }
                finally
                {
                    SecondaryRangeSelector.EndUpdate();
                }
            }
        }
        finally
        {
            RenderPassCount--;
        }
    }

    /// <summary>
    /// Returns the normalized keyboard step for the horizontal range selector.
    /// </summary>
    private double GetHorizontalKeyboardStep(double min, double max)
    {
        if (max <= min) return 0.01;
        // Logarithmic axes use a fixed 1% step instead of a data step.
        if (HorizontalAxis is LogarithmicAxis) return 0.01;

        double step = HorizontalAxis is DateTimeAxis dateTimeAxis
            ? GetDateTimeStepTicks(dateTimeAxis)
            : NumericalAxis.CalculateNiceStep(max - min, 5);
        double startRatio = HorizontalValueToNormalizedPosition(min, min, max);
        // The step is one nice data step converted to a ratio and clamped to [0.001, 0.1].
        // Math.Min keeps the probe value inside the range.
        return Math.Clamp(Math.Abs(HorizontalValueToNormalizedPosition(Math.Min(max, min + step), min, max) - startRatio), 0.001, 0.1);
    }

    /// <summary>
    /// Returns the normalized keyboard step for the vertical range selector.
    /// </summary>
    private double GetVerticalKeyboardStep(double min, double max)
    {
        if (max <= min) return 0.01;
        if (VerticalAxis is LogarithmicAxis) return 0.01;

        double step = NumericalAxis.CalculateNiceStep(max - min, 5);
        double startRatio = ValueToAxisPosition(VerticalAxis, min, min, max);
        return Math.Clamp(Math.Abs(ValueToAxisPosition(VerticalAxis, Math.Min(max, min + step), min, max) - startRatio), 0.001, 0.1);
    }

    /// <summary>
    /// Converts the major step of a date/time axis into ticks, falling back to one day on overflow.
    /// </summary>
    private static double GetDateTimeStepTicks(DateTimeAxis axis)
    {
        // A zero, negative, NaN or infinite MajorStep counts as one unit.
        double step = axis.MajorStep <= 0.0 || double.IsNaN(axis.MajorStep) || double.IsInfinity(axis.MajorStep)
            ? 1.0
            : axis.MajorStep;
        try
        {
            long ticks;
            switch (axis.MajorStepUnit)
            {
                case DateTimeUnit.Second:
                    ticks = TimeSpan.FromSeconds(step).Ticks;
                    break;
                case DateTimeUnit.Minute:
                    ticks = TimeSpan.FromMinutes(step).Ticks;
                    break;
                case DateTimeUnit.Hour:
                    ticks = TimeSpan.FromHours(step).Ticks;
                    break;
                case DateTimeUnit.Day:
                    ticks = TimeSpan.FromDays(step).Ticks;
                    break;
                case DateTimeUnit.Week:
                    ticks = TimeSpan.FromDays(step * 7.0).Ticks;
                    break;
                // Months are counted as 30 days and years as 365, so steps are approximate. For
                // example, 2 weeks is 14 days, or 12,096,000,000,000 ticks.
                case DateTimeUnit.Month:
                    ticks = TimeSpan.FromDays(step * 30.0).Ticks;
                    break;
                case DateTimeUnit.Year:
                    ticks = TimeSpan.FromDays(step * 365.0).Ticks;
                    break;
                default:
                    ticks = TimeSpan.FromDays(step).Ticks;
                    break;
            }
            return ticks;
        }
        catch (OverflowException)
        {
            return TimeSpan.FromDays(1).Ticks;
        }
    }

    /// <summary>
    /// Zooms the chart by the given factor around a pivot point inside the plot area.
    /// </summary>
    /// <param name="zoomFactor">Factor applied to the current visible span.</param>
    /// <param name="pivotX">Horizontal pivot coordinate in chart space.</param>
    /// <param name="pivotY">Vertical pivot coordinate in chart space.</param>
    public void ZoomAt(double zoomFactor, double pivotX, double pivotY)
    {
        if (!IsZoomEnabled) return;
        // Factors below 1 narrow the view and factors above 1 widen it. Non-finite, zero or
        // negative factors are ignored.
        if (!double.IsFinite(zoomFactor) || zoomFactor <= 0.0) return;

        var plotArea = GetPlotArea();
        var pivot = new Point(pivotX, pivotY);
        // Pivots outside the plot area are ignored, which also keeps the focus ratios within [0,
        // 1].
        if (!plotArea.Contains(pivot)) return;

        var bounds = ComputeDataBounds();
        if (bounds.Padding <= bounds.Spacing && bounds.Padding == 0.0 && bounds.Items.Count == 0) return;

        var (fullMinY, fullMaxY, _) = GetVerticalRange(bounds.Minimum, bounds.Maximum);
        var (fullMinX, fullMaxX, _) = GetDataRange(bounds);
        // Unset overrides mean the view currently shows the full range.
        double currentMinX = MinXOverride.GetValueOrDefault(fullMinX);
        double currentMaxX = MaxXOverride.GetValueOrDefault(fullMaxX);
        double currentMinY = MinYOverride.GetValueOrDefault(fullMinY);
        double currentMaxY = MaxYOverride.GetValueOrDefault(fullMaxY);
        double focusX = (pivotX - plotArea.Left) / plotArea.Width;
        // Screen Y grows downward, so the ratio is flipped. With the top at 10, a height of 200
        // and a pivot at 60, the focus is 0.75.
        double focusY = 1.0 - (pivotY - plotArea.Top) / plotArea.Height;

        // The state is captured before the overrides change so the event can report the previous
        // view.
        var oldZoomFactor = CaptureZoomState();
        if (CanZoomX)
        {
            var (newMin, newMax) = ComputeHorizontalZoomRange(fullMinX, fullMaxX, currentMinX, currentMaxX, focusX, zoomFactor);
            MinXOverride = newMin;
            MaxXOverride = newMax;
        }
        if (CanZoomY)
        {
            var (newMin, newMax) = ComputeVerticalZoomRange(fullMinY, fullMaxY, currentMinY, currentMaxY, focusY, zoomFactor);
            MinYOverride = newMin;
            MaxYOverride = newMax;
        }

        SyncRangeSelectors();
        RequestUpdate();

        // Raise ZoomChanged event for observability
        RaiseZoomChanged(oldZoomFactor, GetZoomAxis());
    }

    /// <summary>
    /// Restores the previous zoom state from history, or resets the zoom when the history is empty.
    /// </summary>
    /// <returns><c>true</c> if a history entry was restored; otherwise <c>false</c>.</returns>
    public bool GoBackZoom()
    {
        if (zoomHistory.Count > 0)
        {
            var oldZoomFactor = CaptureZoomState();
            // Entries may hold nulls, which restore the unzoomed state on that axis.
            var entry = zoomHistory[zoomHistory.Count - 1];
            zoomHistory.RemoveAt(zoomHistory.Count - 1);
            CanGoBackZoom = zoomHistory.Count > 0;
            MinXOverride = entry.Item1;
            MaxXOverride = entry.Item2;
            MinYOverride = entry.Item3;
            MaxYOverride = entry.Item4;
            SyncRangeSelectors();
            RequestUpdate();
            RaiseZoomChanged(oldZoomFactor, null);
            return true;
        }

        // With empty history this falls back to ResetZoom, which still raises ZoomChanged and
        // ZoomReset.
        ResetZoom();
        return false;
    }

    /// <summary>
    /// Pushes the current viewport onto the zoom-history stack so <see cref="GoBackZoom"/> can
    /// restore it, dropping the oldest entry once the history limit is reached.
    /// </summary>
    private void PushZoomHistory()
    {
        // At least one entry is kept even when ZoomHistoryLimit is zero or negative. The oldest
        // entry is dropped first.
        var limit = Math.Max(1, ZoomHistoryLimit);
        if (zoomHistory.Count >= limit)
        {
            zoomHistory.RemoveAt(0);
        }

        zoomHistory.Add((MinXOverride, MaxXOverride, MinYOverride, MaxYOverride));
        CanGoBackZoom = true;
    }

    /// <summary>
    /// Raises the ZoomChanged event with the previous and current zoom state.
    /// </summary>
    private void RaiseZoomChanged(ViewSnapshot oldZoomFactor, ChartAxis? axis = null)
    {
        var handler = ZoomChanged;
        // Without subscribers the method returns before computing the new state and positions.
        if (handler == null) return;
        var newZoomFactor = CaptureZoomState();

        handler(this, new ChartZoomEventArgs
        {
            Axis = axis,
            PreviousViewportMinX = oldZoomFactor.MinX,
            PreviousViewportMaxX = oldZoomFactor.MaxX,
            PreviousViewportMinY = oldZoomFactor.MinY,
            PreviousViewportMaxY = oldZoomFactor.MaxY,
            ViewportMinX = newZoomFactor.MinX.GetValueOrDefault(),
            ViewportMaxX = newZoomFactor.MaxX.GetValueOrDefault(),
            ViewportMinY = newZoomFactor.MinY.GetValueOrDefault(),
            ViewportMaxY = newZoomFactor.MaxY.GetValueOrDefault(),
            PreviousZoomFactor = GetZoomFactorForAxis(oldZoomFactor, axis),
            CurrentZoomFactor = GetZoomFactorForAxis(newZoomFactor, axis),
            PreviousZoomPosition = GetZoomPosition(oldZoomFactor, axis),
            CurrentZoomPosition = GetZoomPosition(newZoomFactor, axis)
        });
    }

    /// <summary>
    /// Resets zoom to the full data bounds, clearing the history.
    /// </summary>
    public void ResetZoom()
    {
        var oldZoomFactor = CaptureZoomState();
        // Capture event args before clearing state
        var resetArgs = new ChartZoomResetEventArgs
        {
            PreviousViewportMinX = MinXOverride,
            PreviousViewportMaxX = MaxXOverride,
            PreviousViewportMinY = MinYOverride,
            PreviousViewportMaxY = MaxYOverride,
            PreviousZoomFactor = Math.Max(ZoomFactorX, ZoomFactorY),
        };

        MinXOverride = null;
        MaxXOverride = null;
        MinYOverride = null;
        MaxYOverride = null;
        zoomHistory.Clear();
        CanGoBackZoom = false;
        SyncRangeSelectors();
        RequestUpdate();

        // Raise ZoomChanged event for observability
        RaiseZoomChanged(oldZoomFactor, null);

        // ZoomChanged fires before ZoomReset.
        ZoomReset?.Invoke(this, resetArgs);
    }

    /// <summary>
    /// Returns true if the series is plotted against the primary Y axis.
    /// </summary>
    private bool IsPrimaryYAxisSeries(CartesianSeries series, ref BoundsBuilder builder)
    {
        // Secondary-axis series are counted as primary when no secondary vertical axis exists.
        return series.YAxisPosition != YAxisPosition.Secondary || SecondaryVerticalAxis == null;
    }

    /// <summary>
    /// Returns true when primary-Y bounds are supplied explicitly, or when the series is not on the primary Y axis.
    /// </summary>
    private bool HasPrimaryYBounds(CartesianSeries series, ref BoundsBuilder builder)
    {
        return builder.hasExplicitPrimaryYBounds || !IsPrimaryYAxisSeries(series, ref builder);
    }

    /// <summary>
    /// Collects a Y value into the primary min/max accumulator.
    /// Skips recording if the series is on the secondary axis, explicit bounds are set, or the value is not finite.
    /// </summary>
    private void IncludeYValue(CartesianSeries series, double value, ref BoundsBuilder builder)
    {
        if (!IsPrimaryYAxisSeries(series, ref builder)) return;

        if (builder.hasExplicitPrimaryYBounds) return;

        // Non-finite values are skipped because one NaN would turn the Math.Min and Math.Max
        // results into NaN.
        if (!double.IsFinite(value)) return;

        builder.minY = Math.Min(builder.minY, value);
        builder.maxY = Math.Max(builder.maxY, value);
        builder.hasDataY = true;
    }

    /// <summary>
    /// Collects both low and high values into Y min/max accumulators.
    /// </summary>
    private void IncludeYRange(CartesianSeries series, double low, double high, ref BoundsBuilder builder)
    {
        IncludeYValue(series, low, ref builder);
        IncludeYValue(series, high, ref builder);
    }

    /// <summary>
    /// Adds a category value to the X min/max when it converts to a horizontal position.
    /// </summary>
    private void IncludeCategoryX(object? category, ref BoundsBuilder builder)
    {
        // Categories that do not convert to a horizontal position leave the X bounds unchanged.
        if (!TryConvertHorizontalValue(category, out var position)) return;

        builder.minX = Math.Min(builder.minX, position);
        builder.maxX = Math.Max(builder.maxX, position);
    }

    /// <summary>
    /// Returns the category-to-index map, rebuilding it from the category list when needed.
    /// </summary>
    private Dictionary<object, int> GetCategoryIndexMap(ref BoundsBuilder builder)
    {
        // The map is built once per builder and reused. For duplicate categories the last index
        // wins.
        if (builder.hasCategoryMap) return builder.reusableCategoryMap!;

        builder.reusableCategoryMap ??= [];
        builder.reusableCategoryMap.Clear();
        for (int i = 0; i < builder.categories.Count; i++)
        {
            builder.reusableCategoryMap[builder.categories[i]] = i;
        }
        builder.hasCategoryMap = true;
        return builder.reusableCategoryMap;
    }

    /// <summary>
    /// Ensures the category list holds at least the given number of generated index categories.
    /// </summary>
    private void EnsureCategories(int count, ref BoundsBuilder builder)
    {
        if (count <= 0) return;

        // Once the map exists, indices go through RegisterCategory so the list and the map stay in
        // step.
        if (builder.hasCategoryMap)
        {
            for (int i = 0; i < count; i++)
            {
                RegisterCategory(i, ref builder);
            }
            return;
        }

        // Only missing indices are appended. Count 3 with one existing category adds 1 and 2.
        for (int i = builder.categories.Count; i < count; i++)
        {
            builder.categories.Add(i);
        }
    }

    /// <summary>
    /// Records a generated index into the X min/max only, unless the horizontal axis is continuous.
    /// </summary>
    private void IncludeGeneratedIndexX(int generatedIndex, ref BoundsBuilder builder)
    {
        // A continuous horizontal axis takes its X bounds from data values, not from generated
        // indices.
        if (builder.useContinuousHorizontalAxis) return;

        builder.minX = Math.Min(builder.minX, generatedIndex);
        builder.maxX = Math.Max(builder.maxX, generatedIndex);
        builder.hasDataX = true;
    }
}
