using System;
using System.Collections.Generic;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Provides the plot geometry and data context passed to <see cref="FinancialChart"/> overlay renderers during each render pass.
/// </summary>
public readonly struct FinancialOverlayRenderContext
{
    /// <summary>
    /// Null means the linear projection between MinPrice and MaxPrice is used; logarithmic axes
    /// supply their own mapping here.
    /// </summary>
    private readonly Func<double, double>? _valueToY;

    /// <summary>
    /// Initializes a new <see cref="FinancialOverlayRenderContext"/>.
    /// </summary>
    /// <param name="chart">The chart instance currently rendering the overlay.</param>
    /// <param name="drawingContext">The drawing context for the current render pass.</param>
    /// <param name="plotArea">The bounds of the chart's value plot area.</param>
    /// <param name="data">The ordered OHLC data currently being rendered by the chart.</param>
    /// <param name="dateIndexMap">The date-to-slot mapping used to align overlay geometry with x-axis slots.</param>
    /// <param name="minPrice">The minimum rendered value.</param>
    /// <param name="maxPrice">The maximum rendered value.</param>
    /// <param name="fillBrush">The overlay's fill brush.</param>
    /// <param name="strokeBrush">The overlay's stroke brush.</param>
    /// <param name="seriesIndex">The zero-based overlay series index.</param>
    /// <param name="valueToY">The optional value projection delegate used by logarithmic axes.</param>
    public FinancialOverlayRenderContext(
        FinancialChart chart,
        DrawingContext drawingContext,
        Rect plotArea,
        IReadOnlyList<FinancialPoint> data,
        IReadOnlyDictionary<DateTime, int> dateIndexMap,
        double minPrice,
        double maxPrice,
        IBrush? fillBrush,
        IBrush? strokeBrush,
        int seriesIndex,
        Func<double, double>? valueToY = null)
    {
        Chart = chart;
        DrawingContext = drawingContext;
        PlotArea = plotArea;
        Data = data;
        DateIndexMap = dateIndexMap;
        MinPrice = minPrice;
        MaxPrice = maxPrice;
        FillBrush = fillBrush;
        StrokeBrush = strokeBrush;
        SeriesIndex = seriesIndex;
        _valueToY = valueToY;
    }

    /// <summary>
    /// Gets the chart instance currently rendering the overlay.
    /// </summary>
    public FinancialChart Chart { get; }

    /// <summary>
    /// Gets the drawing context for the current render pass.
    /// </summary>
    public DrawingContext DrawingContext { get; }

    /// <summary>
    /// Gets the chart's value plot area.
    /// </summary>
    public Rect PlotArea { get; }

    /// <summary>
    /// Gets the ordered OHLC data being rendered by the chart.
    /// </summary>
    public IReadOnlyList<FinancialPoint> Data { get; }

    /// <summary>
    /// Gets the date-to-slot mapping used to align overlay geometry with x-axis slots.
    /// </summary>
    public IReadOnlyDictionary<DateTime, int> DateIndexMap { get; }

    /// <summary>
    /// Gets the minimum value rendered by the chart.
    /// </summary>
    public double MinPrice { get; }

    /// <summary>
    /// Gets the maximum value rendered by the chart.
    /// </summary>
    public double MaxPrice { get; }

    /// <summary>
    /// Gets the overlay's fill brush.
    /// </summary>
    public IBrush? FillBrush { get; }

    /// <summary>
    /// Gets the overlay's stroke brush.
    /// </summary>
    public IBrush? StrokeBrush { get; }

    /// <summary>
    /// Gets the zero-based overlay series index.
    /// </summary>
    public int SeriesIndex { get; }

    /// <summary>
    /// Gets the width of one rendered x-axis slot in pixels.
    /// </summary>
    public double SlotWidth
    {
        get
        {
            // An empty data set yields zero width so callers never divide by a zero count.
            if (Data.Count <= 0)
            {
                return 0d;
            }

            // Every point gets an equal slot, e.g. a 600-pixel plot with 50 points gives 12-pixel
            // slots.
            return PlotArea.Width / Data.Count;
        }
    }

    /// <summary>
    /// Attempts to convert a chart date into the shared x-coordinate used by the current OHLC slot layout.
    /// </summary>
    /// <param name="date">The date to locate in the currently rendered chart data.</param>
    /// <param name="x">When successful, receives the slot center x-coordinate in device-independent pixels.</param>
    /// <returns><see langword="true"/> when the date exists in the current chart slot layout; otherwise <see langword="false"/>.</returns>
    public bool TryDateToX(DateTime date, out double x)
    {
        x = 0;

        // Dates absent from the map have no slot, so overlays skip them rather than guessing a
        // position.
        if (Data.Count == 0 || !DateIndexMap.TryGetValue(date, out var index))
        {
            return false;
        }

        // The point sits at the slot centre: slot 2 with 12-pixel slots and Left 60 gives 60 + 2.5
        // * 12 = 90.
        x = PlotArea.Left + (index + 0.5) * SlotWidth;
        return true;
    }

    /// <summary>
    /// Converts a value into the projected y-coordinate used by the chart.
    /// </summary>
    /// <param name="value">The value to project into device-independent pixels.</param>
    /// <returns>The projected y-coordinate for the supplied value.</returns>
    public double ValueToY(double value)
    {
        // A supplied projection fully replaces the linear mapping, including its flat-range
        // handling.
        if (_valueToY != null)
        {
            return _valueToY(value);
        }

        var range = MaxPrice - MinPrice;
        // A flat or inverted range would divide by zero or flip the axis, so every value is drawn
        // at the vertical middle instead.
        if (range <= double.Epsilon)
        {
            return PlotArea.Top + PlotArea.Height / 2;
        }

        // Y grows downward, so MinPrice maps to Bottom and MaxPrice to Top; with 100..200 over a
        // height of 300, a value of 150 lands 150 pixels above Bottom.
        return PlotArea.Bottom - ((value - MinPrice) / range) * PlotArea.Height;
    }

    /// <summary>
    /// Attempts to convert a date and value into a rendered chart point.
    /// </summary>
    /// <param name="date">The date of the point.</param>
    /// <param name="value">The value of the point.</param>
    /// <param name="point">When successful, receives the overlay point in visual coordinates.</param>
    /// <returns><see langword="true"/> when the date exists in the current chart slot layout; otherwise <see langword="false"/>.</returns>
    public bool TryValueToPoint(DateTime date, double value, out Point point)
    {
        point = default;

        // The value is projected only when the date has a slot, so a false result leaves point at
        // its default.
        if (!TryDateToX(date, out var x))
        {
            return false;
        }

        point = new Point(x, ValueToY(value));
        return true;
    }
}
