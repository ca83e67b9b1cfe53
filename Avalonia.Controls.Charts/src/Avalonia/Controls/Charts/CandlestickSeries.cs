/*
 * Sets up a candlestick variant of the financial series: a candle width, 0.8 by default, whose
 * changes trigger a redraw, plus per-type defaults for the up and down fill and stroke brushes.
 */
using System.Collections.Generic;
using Avalonia;
using Avalonia.Media;
using Avalonia.Metadata;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Represents a candlestick chart series for financial data (OHLC).
/// </summary>
public class CandlestickSeries : FinancialSeries
{
    private static readonly Color _defaultGreen = Color.Parse("#4CAF50");
    private static readonly Color _defaultRed = Color.Parse("#F44336");

    /// <summary>
    /// Defines the CandleWidth property.
    /// </summary>
    public static readonly StyledProperty<double> CandleWidthProperty =
        AvaloniaProperty.Register<CandlestickSeries, double>(nameof(CandleWidth), 0.8);

    /// <summary>
    /// Static field initializers run before this body, so both colors are already parsed when the
    /// default overrides below read them.
    /// </summary>
    static CandlestickSeries()
    {
        AffectsRender<CandlestickSeries>(CandleWidthProperty);

        // OverrideDefaultValue changes the default only for CandlestickSeries, so FinancialSeries
        // keeps its own. Values set locally or through styles still replace these defaults.
        UpFillProperty.OverrideDefaultValue<CandlestickSeries>(
            (IBrush)SolidBrushCache.GetSolidBrush(_defaultGreen, 1d));
        DownFillProperty.OverrideDefaultValue<CandlestickSeries>(
            (IBrush)SolidBrushCache.GetSolidBrush(_defaultRed, 1d));
        UpStrokeProperty.OverrideDefaultValue<CandlestickSeries>(
            (IBrush)SolidBrushCache.GetSolidBrush(_defaultGreen, 1d));
        DownStrokeProperty.OverrideDefaultValue<CandlestickSeries>(
            (IBrush)SolidBrushCache.GetSolidBrush(_defaultRed, 1d));
    }

    /// <summary>
    /// Gets or sets the candle width.
    /// </summary>
    public double CandleWidth
    {
        get => GetValue(CandleWidthProperty);
        set => SetValue(CandleWidthProperty, value);
    }

    private readonly List<FinancialPoint> _cachedPoints = new();
    private readonly List<MetricSample> _cachedSamples = new();
}
