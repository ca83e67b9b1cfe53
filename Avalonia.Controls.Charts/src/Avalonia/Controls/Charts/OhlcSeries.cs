using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Renders vertical tick-style OHLC candles — a thin high/low line with short
/// left/right ticks at Open and Close.
/// </summary>
public class OhlcSeries : FinancialSeries
{
    /// <summary>
    /// These accent colours are not referenced in the shown code; the stroke defaults below parse
    /// their own copies of the same colour strings.
    /// </summary>
    private static readonly Color AccentUp = Color.Parse("#4CAF50");
    private static readonly Color AccentDown = Color.Parse("#F44336");

    public static readonly StyledProperty<double> TickWidthProperty =
        AvaloniaProperty.Register<OhlcSeries, double>(nameof(TickWidth), 6.0);

    static OhlcSeries()
    {
        // TickWidth changes only the drawing, so registering it here makes a new value trigger a
        // redraw without a new layout pass.
        AffectsRender<OhlcSeries>(TickWidthProperty);

        // Ticks are the only body decoration, so default to a 2px stroke.
        UpStrokeProperty.OverrideDefaultValue<OhlcSeries>(SolidBrushCache.GetSolidBrush(Color.Parse("#4CAF50"), 1.0));
        // Up and down strokes default to green and red at full opacity; a value set on an instance
        // or through a style still overrides these defaults.
        DownStrokeProperty.OverrideDefaultValue<OhlcSeries>(SolidBrushCache.GetSolidBrush(Color.Parse("#F44336"), 1.0));
        StrokeThicknessProperty.OverrideDefaultValue<OhlcSeries>(2.0);
    }

    public double TickWidth
    {
        get => GetValue(TickWidthProperty);
        set => SetValue(TickWidthProperty, value);
    }

    private readonly List<FinancialPoint> _upOhlc = new();
    private readonly List<MetricSample> _samples = new();

    public OhlcSeries()
    {
    }

    public override LegendMarkerShape GetMarkerShape()
    {
        return LegendMarkerShape.Ohlc;
    }
}
