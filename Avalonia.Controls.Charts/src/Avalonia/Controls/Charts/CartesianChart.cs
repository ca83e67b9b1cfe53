/*
 * Part of a Cartesian chart control that turns data values into axis ranges, normalized 0..1
 * positions and tick lists, and draws annotations anchored in data space. Assigning an axis makes
 * it a logical child and subscribes to its change event. Each assignment or change clears the
 * cached secondary range and requests an update. Range methods choose by axis type: logarithmic
 * and numerical axes compute their own ranges, a date-time axis gets 5% padding on unset ends, and
 * any other axis snaps to a nice step. Position mapping and tick generation both account for scale
 * breaks, whose widths are removed from the drawable span. Annotations are reference-counted so
 * each distinct instance is subscribed once, and are drawn in two passes: bands in the background
 * pass, everything else in the foreground pass.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Avalonia.Collections;
using Avalonia.Input;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Chart with a Cartesian coordinate system.
/// </summary>
public partial class CartesianChart : AxisGridPlotAreaChartBase
{
    /// <summary>
    /// Defines the <see cref="HorizontalAxis"/> property.
    /// </summary>
    public static readonly StyledProperty<ChartAxis?> HorizontalAxisProperty = AvaloniaProperty.Register<CartesianChart, ChartAxis?>(nameof(HorizontalAxis));

    /// <summary>
    /// Defines the <see cref="VerticalAxis"/> property.
    /// </summary>
    public static readonly StyledProperty<ChartAxis?> VerticalAxisProperty = AvaloniaProperty.Register<CartesianChart, ChartAxis?>(nameof(VerticalAxis));

    /// <summary>
    /// Defines the <see cref="SecondaryVerticalAxis"/> property.
    /// </summary>
    public static readonly StyledProperty<ChartAxis?> SecondaryVerticalAxisProperty = AvaloniaProperty.Register<CartesianChart, ChartAxis?>(nameof(SecondaryVerticalAxis));

    /// <summary>
    /// Pixel width given to each horizontal tick; CalculateTickCount divides the plot width by it.
    /// </summary>
    private const double MinTickWidth = 90d;
    /// <summary>
    /// Minimum pixel gap between drawn ticks, used by GetTickCountForSpacing to decide how many
    /// steps to merge.
    /// </summary>
    private const double MinTickSpacing = 40d;
    private static readonly IDashStyle DefaultDashStyle;
    private const double MinPadding = 10d;
    private const double LabelPadding = 20d;
    private const double MinLabelSpacing = 80d;
    private const double ZoomPadding = 25d;
    internal int VisibleRowCount;
    internal int SeriesRenderIndex;
    /// <summary>
    /// Last result of GetSecondaryAxisRange. It is read only while IsSecondaryRangeCached is true,
    /// and axis assignment and axis change events clear that flag.
    /// </summary>
    private (double, double, double)? CachedSecondaryRange;
    private bool IsSecondaryRangeCached;
    private DataBounds? CachedBounds;
    /// <summary>
    /// Reset to null whenever an attached axis raises its change event.
    /// </summary>
    private bool? CachedAutoRange;
    private Rect LastPlotBounds;
    /// <summary>
    /// When set, takes precedence over VerticalAxis in ValueToNormalizedPosition and IsLinearScale.
    /// </summary>
    private ChartAxis? ActiveVerticalAxis;
    private int RenderPassCount;
    private bool IsUpdatingLayout;

    public static readonly StyledProperty<CrosshairMode> CrosshairModeProperty;
    public static readonly StyledProperty<IBrush> CrosshairStrokeProperty;
    public static readonly StyledProperty<double> CrosshairStrokeThicknessProperty;
    public static readonly StyledProperty<bool> ShowCrosshairLabelsProperty;
    public static readonly StyledProperty<IBrush> CrosshairLabelBackgroundProperty;
    public static readonly StyledProperty<IBrush> CrosshairLabelForegroundProperty;
    public static readonly StyledProperty<double> CrosshairLabelFontSizeProperty;
    public static readonly StyledProperty<DashStyle> CrosshairDashStyleProperty;
    private Point? CrosshairPosition2;
    private static readonly IDashStyle DefaultCrosshairDash;
    private static readonly IBrush DefaultCrosshairBrush;
    private const double LabelHeight = 40d;
    private const double DefaultLabelFontSize = 11d;
    private const double LabelWidth = 30d;
    private const double TrackballPadding = 20d;
    private const double LabelOffset = 10d;
    private Typeface? CachedLabelTypeface;
    private FontFamily? LabelFontFamily;
    private FontStyle LabelFontStyle;
    private FontWeight LabelFontWeight;
    private bool IsLabelTypefaceCached;
    private Typeface? CachedTitleTypeface;
    private FontFamily? TitleFontFamily;
    private FontStyle TitleFontStyle;
    private FontWeight TitleFontWeight;
    private bool IsTitleTypefaceCached;
    private bool IsPointerCaptured;
    private IPointer? PrimaryPointer;
    private IPointer? SecondaryPointer;
    private const int MaxDataPoints = 10000;
    private static readonly Color DefaultAxisColor;
    private static readonly Color DefaultGridColor;
    private static readonly Color DefaultSeriesColor;
    private Dictionary<object, int>? CategoryIndexMap;
    private List<object>? Categories;
    private int LastSeriesIndex;
    private Func<object, IBrush>? SeriesBrushSelector;
    private Type? DataItemType;
    private string? LabelFormat;
    /// <summary>
    /// Its cache is cleared whenever an attached axis changes.
    /// </summary>
    private ChartTrackball? Trackball;

    public static readonly StyledProperty<TrackballMode> TrackballModeProperty;
    public static readonly StyledProperty<TrackballDisplayMode> TrackballDisplayModeProperty;
    public static readonly StyledProperty<IBrush> TrackballLineStrokeProperty;
    public static readonly StyledProperty<double> TrackballLineStrokeThicknessProperty;
    internal static readonly IDashStyle TrackballDashStyle;
    private const double MinZoomStepRatio = 0.1;
    private const double MinimumZoom = 0d;
    private const double ZoomHandleSize = 8d;
    private const double MinRangeSelectorHeight = 32d;
    private const double PanThreshold = 6d;
    private const double ZoomTolerance = 1e-06;
    private const double ZoomFactorMax = 2d;
    private const double TickEpsilonRatio = 0.01;

    public static readonly StyledProperty<bool> IsZoomEnabledProperty;
    public static readonly StyledProperty<bool> IsPanEnabledProperty;
    public static readonly StyledProperty<ZoomMode> ZoomModeProperty;
    public static readonly StyledProperty<double> ZoomSensitivityProperty;
    public static readonly StyledProperty<bool> ShowRangeSelectorProperty;
    /// <summary>
    /// Zoom limits in data units. When either vertical limit is set, GetSecondaryNiceRange maps the
    /// secondary axis onto the same zoomed window.
    /// </summary>
    private double? MinXOverride;
    private double? MaxXOverride;
    private double? MinYOverride;
    private double? MaxYOverride;
    private bool isPanning;
    private bool IsPanning;
    private Point panStartPoint;
    private double PanOffsetX;
    private double PanOffsetY;
    private double ZoomAnchorX;
    private double ZoomAnchorY;
    private bool IsRangeSelecting;
    private Point SelectionStartPoint;
    private Rect SelectionRect;
    private bool IsSelectingRange;
    private double SelectionAnchorX;
    private Point LastPointerPosition;
    private double ZoomAccumulatorX;
    private double ZoomAccumulatorY;
    private double LastZoomLevelX;
    private double LastZoomLevelY;
    private bool IsZoomResetPending;

    public static readonly DirectProperty<CartesianChart, bool> CanGoBackZoomProperty;
    private ChartRangeSelector? HorizontalRangeSelector;
    private ChartRangeSelector? SecondaryRangeSelector;
    private bool IsRangeSelectorAttached;

    /// <summary>
    /// Gets the list of axis-anchored annotations rendered on the plot area.
    /// Each annotation is positioned in data space via <see cref="ChartAnnotation.X"/> and
    /// <see cref="ChartAnnotation.Y"/>.
    /// </summary>
    public AvaloniaList<ChartAnnotation> Annotations
    {
        get { return annotationItems; }
    }

    /// <summary>
    /// Must be hooked up exactly once. A second subscription would run every collection change
    /// twice and double the reference counts.
    /// </summary>
    private void SubscribeAnnotations()
    {
        annotationItems.CollectionChanged += OnAnnotationsChanged;
    }

    private void OnAnnotationsChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Reset events carry no item lists, so tracking is rebuilt from the current contents
        // instead of applied as a diff.
        if (e.Action == NotifyCollectionChangedAction.Reset)
        {
            ResetAnnotationTracking();
            RequestUpdate();
            return;
        }
        // Replace events supply both lists. Untracking the old items before tracking the new ones
        // keeps the counts balanced when the same instance appears in both.
        if (e.OldItems is not null)
        {
            foreach (ChartAnnotation a in e.OldItems)
            {
                UntrackAnnotation(a);
            }
        }
        if (e.NewItems is not null)
        {
            foreach (ChartAnnotation a in e.NewItems)
            {
                TrackAnnotation(a);
            }
        }
        RequestUpdate();
    }

    /// <summary>
    /// Counts occurrences so that an instance added several times gets one PropertyChanged handler.
    /// The handler is removed only when the last occurrence goes. Example: add A twice gives count
    /// 2 and one handler; removing one leaves count 1 with the handler still attached.
    /// </summary>
    private void TrackAnnotation(ChartAnnotation annotation)
    {
        if (annotationRefCounts.TryGetValue(annotation, out int count))
        {
            annotationRefCounts[annotation] = count + 1;
            return;
        }
        annotationRefCounts[annotation] = 1;
        annotation.PropertyChanged += OnAnnotationPropertyChanged;
    }

    private void UntrackAnnotation(ChartAnnotation annotation)
    {
        // Removing an instance that was never tracked is ignored, so the counts never go below 1.
        if (!annotationRefCounts.TryGetValue(annotation, out int count))
        {
            return;
        }
        if (count == 1)
        {
            annotationRefCounts.Remove(annotation);
            annotation.PropertyChanged -= OnAnnotationPropertyChanged;
        }
        else
        {
            annotationRefCounts[annotation] = count - 1;
        }
    }

    /// <summary>
    /// Unhooks every tracked instance, then recounts from the live list. Duplicates in the list get
    /// their counts back and a single handler each.
    /// </summary>
    private void ResetAnnotationTracking()
    {
        foreach (ChartAnnotation a in annotationRefCounts.Keys)
        {
            a.PropertyChanged -= OnAnnotationPropertyChanged;
        }
        annotationRefCounts.Clear();
        foreach (ChartAnnotation a in annotationItems)
        {
            TrackAnnotation(a);
        }
    }

    /// <summary>
    /// Any property change on any tracked annotation redraws the whole chart.
    /// </summary>
    private void OnAnnotationPropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
    {
        RequestUpdate();
    }

    /// <summary>
    /// Called once per pass. isBackground selects band annotations and isForeground selects all
    /// others, so passing both as true draws everything in one call.
    /// </summary>
    private void RenderAnnotations(DrawingContext context, Rect bounds, double horizontalMin, double horizontalMax, double verticalMin, double verticalMax, bool isBackground, bool isForeground)
    {
        double axisMin = horizontalMin;
        double axisMax = horizontalMax;
        double yMin = verticalMin;
        double yMax = verticalMax;
        // The lambdas map data values to 0..1 fractions. Horizontal values go through the
        // overridable HorizontalValueToNormalizedPosition. Vertical values always use
        // VerticalAxis, regardless of ActiveVerticalAxis or the secondary axis.
        var renderContext = new CartesianAnnotationRenderContext(
            bounds,
            axisMin,
            axisMax,
            yMin,
            yMax,
            IsHorizontalContinuous(),
            value => HorizontalValueToNormalizedPosition(value, axisMin, axisMax),
            value => ValueToAxisPosition(VerticalAxis, value, yMin, yMax));
        foreach (ChartAnnotation annotation in annotationItems)
        {
            // Annotations at opacity 0 or below are skipped in both passes.
            if (annotation.Opacity <= 0)
            {
                continue;
            }
            if (annotation.IsBandAnnotation && isBackground)
            {
                RenderAnnotation(context, renderContext, annotation);
            }
            else if (!annotation.IsBandAnnotation && isForeground)
            {
                RenderAnnotation(context, renderContext, annotation);
            }
        }
    }

    private static void RenderAnnotation(DrawingContext context, CartesianAnnotationRenderContext renderContext, ChartAnnotation annotation)
    {
        // Opacity above 1 is capped to 1. An opacity layer is pushed only for partial opacity.
        double opacity = annotation.Opacity < 1 ? annotation.Opacity : 1;
        // The using declaration pops the opacity layer after Render returns, so it cannot leak
        // into later annotations.
        if (opacity < 1)
        {
            using DrawingContext.PushedState pushed = context.PushOpacity(opacity);
            annotation.Render(context, renderContext);
        }
        else
        {
            annotation.Render(context, renderContext);
        }
    }

    /// <summary>
    /// Gets or sets the horizontal chart axis.
    /// </summary>
    public ChartAxis? HorizontalAxis
    {
        get { return GetValue(HorizontalAxisProperty); }
        set { SetValue(HorizontalAxisProperty, value); }
    }

    /// <summary>
    /// Gets or sets the vertical chart axis.
    /// </summary>
    public ChartAxis? VerticalAxis
    {
        get { return GetValue(VerticalAxisProperty); }
        set { SetValue(VerticalAxisProperty, value); }
    }

    /// <summary>
    /// Gets or sets the optional secondary vertical chart axis shown on the right side of the chart.
    /// </summary>
    public ChartAxis? SecondaryVerticalAxis
    {
        get { return GetValue(SecondaryVerticalAxisProperty); }
        set { SetValue(SecondaryVerticalAxisProperty, value); }
    }

    /// <summary>
    /// Detaches the previous axis, attaches the new one as a logical child and triggers a re-render.
    /// </summary>
    private void OnAxisAssigned(object? oldValue, object? newValue)
    {
        // The old axis is unsubscribed, unparented and removed from the logical tree first, so
        // later changes on it no longer trigger updates on this chart.
        if (oldValue is ChartAxis oldAxis)
        {
            oldAxis.AxisChanged -= OnAxisRangeChanged;
            if (oldAxis is ISetLogicalParent setParent)
            {
                setParent.SetParent(null);
            }
            LogicalChildren.Remove(oldAxis);
        }
        if (newValue is ChartAxis newAxis)
        {
            newAxis.AxisChanged += OnAxisRangeChanged;
            if (newAxis is ISetLogicalParent setParent)
            {
                setParent.SetParent(this);
            }
            LogicalChildren.Add(newAxis);
        }

        // The secondary range depends on the secondary axis type, so any axis swap invalidates it.
        IsSecondaryRangeCached = false;
        RequestUpdate();
    }

    /// <summary>
    /// Handles axis-level property changes and triggers a chart re-render.
    /// </summary>
    private void OnAxisRangeChanged(object? sender, EventArgs e)
    {
        // The secondary range, auto-range flag and trackball cache all depend on axis settings, so
        // they are dropped before the range selectors resync and the chart updates.
        IsSecondaryRangeCached = false;
        CachedAutoRange = null;
        Trackball?.ClearCache();
        SyncRangeSelectors();
        RequestUpdate();
    }

    internal (double min, double max, double step) GetVerticalRange(double dataMin, double dataMax)
    {
        return ComputeAxisRange(VerticalAxis, dataMin, dataMax);
    }

    /// <summary>
    /// Logarithmic and numerical axes compute their own ranges. For any other axis, including null,
    /// the data range snaps outward to a nice step. Example: data 12..47 with a nice step of 10
    /// gives floor(1.2)*10 = 10 and ceil(4.7)*10 = 50, returned as (0, 50, 10) after the zero
    /// anchor.
    /// </summary>
    private static (double min, double max, double step) ComputeAxisRange(ChartAxis? axis, double dataMin, double dataMax)
    {
        if (axis is LogarithmicAxis logAxis)
        {
            return logAxis.GetLogRange(dataMin, dataMax);
        }
        if (axis is NumericalAxis numAxis)
        {
            return numAxis.GetNiceRange(dataMin, dataMax);
        }

        double range = dataMax - dataMin;
        // A flat range would give a zero span, so it is widened by 10% of its magnitude, at least
        // 1. Data 50..50 gives (45, 55, 5); data 0..0 gives (-1, 1, 1).
        if (range == 0)
        {
            double fallbackPad = Math.Max(1, Math.Abs(dataMin) * 0.1);
            return (dataMin - fallbackPad, dataMax + fallbackPad, fallbackPad);
        }

        double nice = NumericalAxis.CalculateNiceStep(range, 5);
        double finalMin = Math.Floor(dataMin / nice) * nice;
        double finalMax = Math.Ceiling(dataMax / nice) * nice;

        // Math.Min with 0 keeps zero in view for all-positive data, while negative minima pass
        // through unchanged. The horizontal fallback below does not do this.
        return (Math.Min(0, finalMin), finalMax, nice);
    }

    /// <summary>
    /// Gets the axis bounds for the horizontal axis.
    /// For DateTimeAxis, pads the data range unless explicit limits are set.
    /// For other axis types, delegates to the axis range calculation.
    /// </summary>
    internal (double min, double max, double step) GetHorizontalRange(double dataMin, double dataMax)
    {
        LogarithmicAxis? logAxis = HorizontalAxis as LogarithmicAxis;
        if (logAxis is not null)
        {
            return logAxis.GetLogRange(dataMin, dataMax);
        }
        NumericalAxis? numAxis = HorizontalAxis as NumericalAxis;
        if (numAxis is not null)
        {
            return numAxis.GetNiceRange(dataMin, dataMax);
        }
        DateTimeAxis? dtAxis = HorizontalAxis as DateTimeAxis;
        if (dtAxis is not null)
        {
            // Explicit axis limits replace the data extremes, and only the ends left unset get
            // padded.
            double adjMin = dtAxis.Minimum?.Ticks ?? dataMin;
            double adjMax = dtAxis.Maximum?.Ticks ?? dataMax;
            double range = adjMax - adjMin;
            // A zero or negative span falls back to one day of ticks, so padding is still nonzero.
            // A single instant gets 72 minutes on each side.
            if (range <= double.Epsilon)
            {
                range = TimeSpan.FromDays(1).Ticks;
            }

            // Add padding so first and last data points aren't at the very edge
            if (!dtAxis.Minimum.HasValue)
            {
                adjMin -= range * 0.05;
            }
            if (!dtAxis.Maximum.HasValue)
            {
                adjMax += range * 0.05;
            }

            // Padding near the calendar limits could leave the DateTime range, so both ends are
            // clamped to values a DateTime can hold.
            adjMin = Math.Clamp(adjMin, (double)DateTime.MinValue.Ticks, (double)DateTime.MaxValue.Ticks);
            adjMax = Math.Clamp(adjMax, (double)DateTime.MinValue.Ticks, (double)DateTime.MaxValue.Ticks);
            return (adjMin, adjMax, dtAxis.MajorStep);
        }

        // Same flat-range and nice-step logic as ComputeAxisRange, but the minimum is not forced
        // to include zero.
        double range2 = dataMax - dataMin;
        if (range2 == 0)
        {
            double fallbackPad = Math.Max(1, Math.Abs(dataMin) * 0.1);
            return (dataMin - fallbackPad, dataMax + fallbackPad, fallbackPad);
        }
        double nice = NumericalAxis.CalculateNiceStep(range2, 5);
        double finalMin = Math.Floor(dataMin / nice) * nice;
        double finalMax = Math.Ceiling(dataMax / nice) * nice;
        return (finalMin, finalMax, nice);
    }

    /// <summary>
    /// Gets the bounds for the secondary vertical axis based on CartesianSeries with SecondaryVertical axis.
    /// </summary>
    internal (double min, double max, double step) GetSecondaryAxisRange()
    {
        // The cached value is trusted only while the flag is set. Both the flag and the cache are
        // reset from the axis handlers.
        if (IsSecondaryRangeCached && CachedSecondaryRange.HasValue)
        {
            return CachedSecondaryRange.Value;
        }

        // Without a secondary axis, a fixed 0..100 range with step 10 is returned and nothing is
        // cached.
        if (SecondaryVerticalAxis is null)
        {
            return (0, 100, 10);
        }

        double min = double.MaxValue;
        double max = double.MinValue;
        bool hasValues = false;

        // Only visible series placed on the secondary axis contribute. NaN and infinite values are
        // skipped so they cannot stretch the range.
        foreach (CartesianSeries series in Series2)
        {
            if (!((Visual)series).IsVisible || series.YAxisPosition != YAxisPosition.Secondary)
            {
                continue;
            }
            foreach (double value in GetSeriesValues(series))
            {
                if (!double.IsFinite(value))
                {
                    continue;
                }
                min = Math.Min(min, value);
                max = Math.Max(max, value);
                hasValues = true;
            }
        }

        // Visible indicators whose target series is on the secondary axis add the values they
        // report for bounds.
        foreach (ChartTechnicalIndicator indicator in TechnicalIndicators)
        {
            if (!indicator.IsVisible)
            {
                continue;
            }
            CartesianSeries? target = indicator.TargetSeries;
            if (target is null || target.YAxisPosition != YAxisPosition.Secondary)
            {
                continue;
            }
            foreach (double value in indicator.GetValuesForBounds())
            {
                if (!double.IsFinite(value))
                {
                    continue;
                }
                min = Math.Min(min, value);
                max = Math.Max(max, value);
                hasValues = true;
            }
        }

        if (!hasValues)
        {
            // With no finite values, a default 0..100 span goes through the axis calculation
            // instead. A logarithmic axis starts at 1 because a log scale cannot include 0.
            double fallbackMin = SecondaryVerticalAxis is LogarithmicAxis ? 1.0 : 0.0;
            const double fallbackMax = 100.0;
            CachedSecondaryRange = ComputeAxisRange(SecondaryVerticalAxis, fallbackMin, fallbackMax);
            IsSecondaryRangeCached = true;
            return CachedSecondaryRange.Value;
        }

        CachedSecondaryRange = ComputeAxisRange(SecondaryVerticalAxis, min, max);
        IsSecondaryRangeCached = true;
        return CachedSecondaryRange.Value;
    }

    /// <summary>
    /// Gets the secondary vertical bounds, following the primary vertical zoom when it is set.
    /// </summary>
    internal (double min, double max, double step) GetSecondaryNiceRange()
    {
        (double secondaryMin, double secondaryMax, double secondaryStep) = GetSecondaryAxisRange();
        // Without a vertical zoom override, the secondary range is returned as computed.
        if (SecondaryVerticalAxis is null || (!MinYOverride.HasValue && !MaxYOverride.HasValue))
        {
            return (secondaryMin, secondaryMax, secondaryStep);
        }

        // The zoom window is turned into fractions of the full primary range and mapped back
        // through the secondary axis, so both axes show the same slice. Example: primary 0..100
        // zoomed to 25..75 gives 0.25..0.75, which on a linear secondary 0..1000 becomes 250..750.
        // AxisPositionToValue clamps to 0..1, so a zoom wider than the full primary range cannot
        // extend the secondary range.
        DataBounds bounds = ComputeDataBounds();
        (double primaryZoomMin, double primaryZoomMax, double _) = GetVerticalRange(bounds.Minimum, bounds.Maximum);
        double zoomMin = MinYOverride.GetValueOrDefault(primaryZoomMin);
        double zoomMax = MaxYOverride.GetValueOrDefault(primaryZoomMax);
        double primaryNormalizedMin = ValueToAxisPosition(VerticalAxis, zoomMin, primaryZoomMin, primaryZoomMax);
        double primaryNormalizedMax = ValueToAxisPosition(VerticalAxis, zoomMax, primaryZoomMin, primaryZoomMax);
        double secondaryMinMapped = AxisPositionToValue(SecondaryVerticalAxis, primaryNormalizedMin, secondaryMin, secondaryMax);
        double secondaryMaxMapped = AxisPositionToValue(SecondaryVerticalAxis, primaryNormalizedMax, secondaryMin, secondaryMax);
        // Ordering guards against a mapping that yields the ends reversed.
        double orderedMin = Math.Min(secondaryMinMapped, secondaryMaxMapped);
        double orderedMax = Math.Max(secondaryMinMapped, secondaryMaxMapped);
        // A logarithmic axis keeps its original step. Linear axes recompute a nice step for the
        // narrowed span, with double.Epsilon standing in for a zero span.
        double step = SecondaryVerticalAxis is LogarithmicAxis
            ? secondaryStep
            : NumericalAxis.CalculateNiceStep(Math.Max(Math.Abs(orderedMax - orderedMin), double.Epsilon), 5);
        return (orderedMin, orderedMax, step);
    }

    /// <summary>
    /// Computes a normalized position in axis space where 0 is bottom and 1 is top.
    /// </summary>
    /// <param name="value">Data value.</param>
    /// <param name="axisMin">Axis minimum.</param>
    /// <param name="axisMax">Axis maximum.</param>
    /// <returns>Normalized position, unclamped.</returns>
    public virtual double ValueToNormalizedPosition(double value, double axisMin, double axisMax)
    {
        // Uses the temporarily active vertical axis when one is set, otherwise the primary one.
        return ValueToAxisPosition(ActiveVerticalAxis ?? VerticalAxis, value, axisMin, axisMax);
    }

    internal bool IsLinearScale()
    {
        // Derived chart types always report false, even if their mapping is linear. For this exact
        // type the result is false only for a logarithmic axis or a numerical axis with effective
        // scale breaks.
        if (GetType() != typeof(CartesianChart))
        {
            return false;
        }
        ChartAxis? axis = ActiveVerticalAxis ?? VerticalAxis;
        if (axis is LogarithmicAxis)
        {
            return false;
        }
        return axis is not NumericalAxis { HasEffectiveScaleBreaks: true };
    }

    /// <summary>
    /// Converts a value to a 0..1 fraction of the axis span. The result is unclamped, so
    /// out-of-range values give fractions below 0 or above 1. Example: axis 0..200 and value 50
    /// give 0.25.
    /// </summary>
    internal double ValueToAxisPosition(ChartAxis? axis, double value, double axisMin, double axisMax)
    {
        if (axis is LogarithmicAxis logAxis)
        {
            return logAxis.ValueToLogPosition(value, axisMin, axisMax);
        }
        if (axis is NumericalAxis { HasEffectiveScaleBreaks: true } numAxis)
        {
            return ComputeLinearPosition(value, axisMin, axisMax, numAxis.GetEffectiveScaleBreaks(axisMin, axisMax));
        }

        // A zero-width axis would divide by zero, so every value maps to the midpoint.
        if (Math.Abs(axisMax - axisMin) < double.Epsilon)
        {
            return 0.5;
        }
        return (value - axisMin) / (axisMax - axisMin);
    }

    /// <summary>
    /// Converts a data value to a normalized horizontal position within the specified axis bounds.
    /// </summary>
    /// <param name="value">Data value to convert.</param>
    /// <param name="axisMin">Axis minimum.</param>
    /// <param name="axisMax">Axis maximum.</param>
    /// <returns>Normalized position where 0 is left and 1 is right, unclamped.</returns>
    protected internal virtual double HorizontalValueToNormalizedPosition(double value, double axisMin, double axisMax)
    {
        return ValueToAxisPosition(HorizontalAxis, value, axisMin, axisMax);
    }

    /// <summary>
    /// Converts a normalized horizontal position to a data value.
    /// </summary>
    /// <param name="position">Normalized horizontal position where 0 is left and 1 is right.</param>
    /// <param name="axisMin">Axis minimum.</param>
    /// <param name="axisMax">Axis maximum.</param>
    /// <returns>Data value at the specified normalized position.</returns>
    protected internal virtual double HorizontalNormalizedPositionToValue(double position, double axisMin, double axisMax)
    {
        return AxisPositionToValue(HorizontalAxis, position, axisMin, axisMax);
    }

    internal double AxisPositionToValue(ChartAxis? axis, double position, double axisMin, double axisMax)
    {
        // Clamp position to renderable surface range to avoid extrapolation artifacts
        position = Math.Clamp(position, 0, 1);

        if (axis is LogarithmicAxis logAxis)
        {
            return logAxis.LogPositionToValue(position, axisMin, axisMax);
        }
        if (axis is NumericalAxis { HasEffectiveScaleBreaks: true } numAxis)
        {
            return ComputeLinearValue(position, axisMin, axisMax, numAxis.GetEffectiveScaleBreaks(axisMin, axisMax));
        }

        // A zero-width axis maps every position to its minimum. Otherwise interpolation applies:
        // axis 0..200 at position 0.25 gives 50.
        if (Math.Abs(axisMax - axisMin) < double.Epsilon)
        {
            return axisMin;
        }
        return axisMin + position * (axisMax - axisMin);
    }

    /// <summary>
    /// Removes the total width of all breaks from the span, and the part of any break below the
    /// value from its offset. Example: axis 0..100 with break 40..60 leaves 80 units. Value 70
    /// gives (70-20)/80 = 0.625. Value 50 inside the break gives (50-10)/80 = 0.5, the same as the
    /// break start, so values inside a break collapse onto it.
    /// </summary>
    private static double ComputeLinearPosition(double value, double axisMin, double axisMax, IReadOnlyList<NumericalAxis.EffectiveScaleBreak> ranges)
    {
        double totalHeadroom = 0;
        double headroomBeforeValue = 0;
        foreach (NumericalAxis.EffectiveScaleBreak gap in ranges)
        {
            totalHeadroom += gap.End - gap.Start;
        }
        double availableSpan = axisMax - axisMin - totalHeadroom;
        // If the breaks cover the whole span, nothing is drawable, so the midpoint is returned.
        if (availableSpan <= double.Epsilon)
        {
            return 0.5;
        }
        foreach (NumericalAxis.EffectiveScaleBreak gap in ranges)
        {
            if (value >= gap.End)
            {
                headroomBeforeValue += gap.End - gap.Start;
            }
            else if (value > gap.Start)
            {
                headroomBeforeValue += value - gap.Start;
            }
        }
        return (value - axisMin - headroomBeforeValue) / availableSpan;
    }

    /// <summary>
    /// Inverse of ComputeLinearPosition. It walks the breaks in list order, spends the visible span
    /// before each one, then jumps past it, so breaks must be ascending for the round trip to hold.
    /// Example: axis 0..100, break 40..60, fraction 0.625 gives target 50. Forty units come before
    /// the gap, and the remaining 10 land after 60, giving 70.
    /// </summary>
    private static double ComputeLinearValue(double fraction, double axisMin, double axisMax, IReadOnlyList<NumericalAxis.EffectiveScaleBreak> ranges)
    {
        if (Math.Abs(axisMax - axisMin) < double.Epsilon)
        {
            return axisMin;
        }
        double totalHeadroom = 0;
        foreach (NumericalAxis.EffectiveScaleBreak gap in ranges)
        {
            totalHeadroom += gap.End - gap.Start;
        }
        double availableSpan = axisMax - axisMin - totalHeadroom;
        if (availableSpan <= double.Epsilon)
        {
            return axisMin;
        }
        double targetAvailableOffset = fraction * availableSpan;
        double currentValue = axisMin;
        foreach (NumericalAxis.EffectiveScaleBreak gap in ranges)
        {
            // Math.Max keeps the visible length non-negative when a break starts before the
            // current position, for example with overlapping breaks.
            double availableBeforeGap = Math.Max(0, gap.Start - currentValue);
            if (targetAvailableOffset <= availableBeforeGap)
            {
                return currentValue + targetAvailableOffset;
            }
            targetAvailableOffset -= availableBeforeGap;
            currentValue = Math.Max(currentValue, gap.End);
        }
        // The result cannot pass axisMax, even when rounding leaves a little offset after the last
        // break.
        return Math.Min(axisMax, currentValue + targetAvailableOffset);
    }

    /// <summary>
    /// Enumerates vertical grid-line values within the visible bounds.
    /// </summary>
    /// <param name="minVisible">Minimum visible axis value.</param>
    /// <param name="maxVisible">Maximum visible axis value.</param>
    /// <param name="appliedMajorTicks">Step between consecutive ticks (ignored by log axis).</param>
    /// <returns>Array of tick values between minimum and maximum visible limits.</returns>
    private double[] GetVerticalTicks(double minVisible, double maxVisible, double appliedMajorTicks)
    {
        return GenerateTicks(VerticalAxis, minVisible, maxVisible, appliedMajorTicks);
    }

    /// <summary>
    /// Log axes produce their own tick values. Otherwise ticks start at minVisible and advance by
    /// the step, with a 1% step tolerance on the upper bound. That tolerance keeps a maximum
    /// reached only approximately through accumulated floating-point addition. Ticks strictly
    /// inside a break are dropped; ticks on a break edge are kept.
    /// </summary>
    private static double[] GenerateTicks(ChartAxis? axis, double minVisible, double maxVisible, double appliedMajorTicks)
    {
        if (axis is LogarithmicAxis logAxis)
        {
            return logAxis.GenerateTickValues(minVisible, maxVisible);
        }

        List<double> tickValues = [];
        // A non-finite or non-positive step would never advance the loop, so no ticks are
        // returned.
        if (!double.IsFinite(appliedMajorTicks) || appliedMajorTicks <= 0)
        {
            return tickValues.ToArray();
        }

        List<NumericalAxis.EffectiveScaleBreak>? scaleBreaks = (axis as NumericalAxis)?.GetEffectiveScaleBreaks(minVisible, maxVisible);

        for (double tick = minVisible; tick <= maxVisible + (appliedMajorTicks * 0.01); tick += appliedMajorTicks)
        {
            bool isInHeadroom = false;
            if (scaleBreaks is not null && scaleBreaks.Count > 0)
            {
                foreach (NumericalAxis.EffectiveScaleBreak gap in scaleBreaks)
                {
                    if (tick > gap.Start && tick < gap.End)
                    {
                        isInHeadroom = true;
                        break;
                    }
                }
            }

            if (!isInHeadroom)
            {
                tickValues.Add(tick);
            }
        }

        return tickValues.ToArray();
    }

    /// <summary>
    /// Enumerates horizontal grid tick positions and labels within the supplied axis bounds.
    /// </summary>
    /// <returns>List of tuples containing tick position (in data coordinates) and the label object for that tick.</returns>
    /// <remarks>
    /// For <see cref="DateTimeAxis"/>, ticks follow calendar steps derived from <see cref="DateTimeAxis.MajorStep"/>
    /// and <see cref="DateTimeAxis.MajorStepUnit"/>.
    /// </remarks>
    private List<(double pos, object label)> GenerateLabelPoints(double minVisible, double maxVisible, double appliedMajorTicks, int? maxMajorTicks = null, double? dataMin = null, double? dataMax = null)
    {
        // Date ticks cover dataMin..dataMax when given, otherwise the visible range. They start at
        // the first major-step boundary, and whole major steps are merged per tick when
        // maxMajorTicks would otherwise be exceeded.
        if (HorizontalAxis is DateTimeAxis dtAxis)
        {
            var tickValues = new List<(double pos, object label)>();
            var rangeMin = new DateTime(ToTicksClamped(dataMin ?? minVisible));
            var rangeMax = new DateTime(ToTicksClamped(dataMax ?? maxVisible));
            if (rangeMin > rangeMax)
            {
                (rangeMin, rangeMax) = (rangeMax, rangeMin);
            }

            int tickInterval = ComputeDateStepCount(dtAxis, rangeMin, rangeMax, maxMajorTicks);
            DateTime tick = dtAxis.AlignToMajorStep(rangeMin, tickInterval);
            // The loop ends on reaching the range end exactly. It also ends if adding steps fails
            // to move forward, such as at the DateTime limit, which would otherwise loop forever.
            while (tick <= rangeMax)
            {
                tickValues.Add((tick.Ticks, tick));
                if (tick == rangeMax)
                {
                    break;
                }
                DateTime advanced = dtAxis.AddMajorSteps(tick, tickInterval);
                if (advanced <= tick)
                {
                    break;
                }
                tick = advanced;
            }

            // If alignment put the first tick past the range end, the end itself becomes the only
            // tick.
            if (tickValues.Count == 0)
            {
                tickValues.Add((rangeMax.Ticks, rangeMax));
            }
            else
            {
                DateTime lastTickLabel = (DateTime)tickValues[^1].label;
                // With ShowRangeEndTick, the range end gets its own tick unless it would crowd the
                // last one, in which case it replaces it. Example: ticks Jan 1 and Feb 1 with end
                // Feb 10 give a final gap of 9 days, less than half of 31, so the Feb 1 tick
                // becomes Feb 10.
                if (dtAxis.ShowRangeEndTick && lastTickLabel < rangeMax)
                {
                    string lastTickText = dtAxis.FormatLabel(lastTickLabel);
                    string rangeEndText = dtAxis.FormatLabel(rangeMax);
                    bool sameLabel = string.Equals(lastTickText, rangeEndText, StringComparison.Ordinal);
                    // Also treat as redundant when the final interval is narrow relative to the preceding
                    // interval even if the label texts differ.
                    if (!sameLabel && tickValues.Count >= 2)
                    {
                        DateTime preceding = (DateTime)tickValues[^2].label;
                        long precedingSpan = lastTickLabel.Ticks - preceding.Ticks;
                        long rangeEndSpan = rangeMax.Ticks - lastTickLabel.Ticks;
                        sameLabel = precedingSpan > 0 && rangeEndSpan < precedingSpan * 0.5;
                    }
                    if (sameLabel)
                    {
                        tickValues[^1] = (rangeMax.Ticks, rangeMax);
                    }
                    else
                    {
                        tickValues.Add((rangeMax.Ticks, rangeMax));
                    }
                }
            }

            return tickValues;
        }

        if (HorizontalAxis is LogarithmicAxis logAxis)
        {
            double rangeMin = dataMin ?? minVisible;
            double rangeMax = dataMax ?? maxVisible;
            if (rangeMin > rangeMax)
            {
                (rangeMin, rangeMax) = (rangeMax, rangeMin);
            }
            // Each log tick value serves as both its position and its label.
            return logAxis.GenerateTickValues(rangeMin, rangeMax).Select(v => (v, (object)v)).ToList();
        }

        var ticks = new List<(double pos, object label)>();
        double rangeMin2 = dataMin ?? minVisible;
        double rangeMax2 = dataMax ?? maxVisible;
        if (rangeMin2 > rangeMax2)
        {
            (rangeMin2, rangeMax2) = (rangeMax2, rangeMin2);
        }
        if (!double.IsFinite(appliedMajorTicks) || appliedMajorTicks <= 0)
        {
            return ticks;
        }
        List<NumericalAxis.EffectiveScaleBreak>? scaleBreaks = (HorizontalAxis as NumericalAxis)?.GetEffectiveScaleBreaks(rangeMin2, rangeMax2);
        // Same stepping and break filtering as GenerateTicks, with each value boxed as its own
        // label.
        for (double tick = rangeMin2; tick <= rangeMax2 + (appliedMajorTicks * 0.01); tick += appliedMajorTicks)
        {
            bool isInHeadroom = false;
            if (scaleBreaks is not null && scaleBreaks.Count > 0)
            {
                foreach (NumericalAxis.EffectiveScaleBreak gap in scaleBreaks)
                {
                    if (tick > gap.Start && tick < gap.End)
                    {
                        isInHeadroom = true;
                        break;
                    }
                }
            }

            if (!isInHeadroom)
            {
                ticks.Add((tick, tick));
            }
        }

        return ticks;
    }

    /// <summary>
    /// Returns how many major steps each tick spans so the tick count stays within maxMajorTicks. A
    /// null or non-positive limit means every step. Example: days 1 to 30 give 30 step positions,
    /// and a limit of 7 gives ceil(30/7) = 5 days per tick.
    /// </summary>
    internal static int ComputeDateStepCount(DateTimeAxis axis, DateTime range, DateTime rangeEnd, int? maxMajorTicks)
    {
        if (maxMajorTicks is not > 0)
        {
            return 1;
        }
        double tickCount = ComputeStepCount(axis, range, rangeEnd);
        if (tickCount <= maxMajorTicks.Value)
        {
            return 1;
        }
        return Math.Max(1, (int)Math.Ceiling(tickCount / maxMajorTicks.Value));
    }

    /// <summary>
    /// Counts step positions in the span including both ends, hence the +1. Month and year units
    /// use calendar months with a fractional day part, and unknown units fall back to days. A
    /// non-positive step returns 1.
    /// </summary>
    private static double ComputeStepCount(DateTimeAxis axis, DateTime range, DateTime rangeEnd)
    {
        double step = axis.MajorStep;
        if (step <= 0)
        {
            return 1;
        }
        TimeSpan span = rangeEnd - range;
        double calendarSteps;
        switch (axis.MajorStepUnit)
        {
            case DateTimeUnit.Second:
                calendarSteps = span.TotalSeconds / step + 1;
                break;
            case DateTimeUnit.Minute:
                calendarSteps = span.TotalMinutes / step + 1;
                break;
            case DateTimeUnit.Hour:
                calendarSteps = span.TotalHours / step + 1;
                break;
            case DateTimeUnit.Day:
                calendarSteps = span.TotalDays / step + 1;
                break;
            case DateTimeUnit.Week:
                calendarSteps = span.TotalDays / (step * 7) + 1;
                break;
            case DateTimeUnit.Month:
                calendarSteps = CountMonthsBetween(range, rangeEnd) / step + 1;
                break;
            case DateTimeUnit.Year:
                calendarSteps = CountMonthsBetween(range, rangeEnd) / (step * 12) + 1;
                break;
            default:
                calendarSteps = span.TotalDays / step + 1;
                break;
        }
        return calendarSteps;
    }

    private static double CountMonthsBetween(DateTime start, DateTime end)
    {
        // Whole months from the year and month fields, plus the day difference as a fraction of
        // 31. Example: Jan 15 to Mar 10 gives 2 + (10-15)/31, about 1.84.
        return ((end.Year - start.Year) * 12) + end.Month - start.Month + ((end.Day - start.Day) / 31.0);
    }

    internal static long ToTicksClamped(double ticks)
    {
        // Bounds are checked before rounding and casting, because casting a double outside the
        // long range does not give a usable value.
        if (ticks <= DateTime.MinValue.Ticks)
        {
            return DateTime.MinValue.Ticks;
        }
        if (ticks >= DateTime.MaxValue.Ticks)
        {
            return DateTime.MaxValue.Ticks;
        }
        double roundedTicks = Math.Round(ticks);
        // Rounding can land a value exactly on a limit, so the bounds are checked again.
        if (roundedTicks <= DateTime.MinValue.Ticks)
        {
            return DateTime.MinValue.Ticks;
        }
        if (roundedTicks >= DateTime.MaxValue.Ticks)
        {
            return DateTime.MaxValue.Ticks;
        }
        return (long)roundedTicks;
    }

    internal static int CalculateTickCount(Rect plotArea)
    {
        if (plotArea.Width <= 0)
        {
            return 2;
        }

        // One tick per 90 px, clamped to 2..32. A 500 px plot gives floor(5.55) = 5 ticks; zero or
        // negative width gives 2.
        return Math.Clamp((int)Math.Floor(plotArea.Width / MinTickWidth), 2, 32);
    }

    private static double RoundValue(double value, double step)
    {
        return Math.Round(value);
    }

    private static int GetTickCountForSpacing(double spacing)
    {
        if (!double.IsFinite(spacing) || spacing <= 0)
        {
            return 1;
        }

        // Returns how many steps to merge so the drawn spacing reaches 40 px. Spacing of 15 px
        // gives ceil(2.67) = 3. Non-finite or non-positive spacing gives 1.
        return Math.Max(1, (int)Math.Ceiling(MinTickSpacing / spacing));
    }
}
