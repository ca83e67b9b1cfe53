using Avalonia;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A shaded range of an axis, from Start to End (NaN reaching the edge of the visible range),
/// optionally repeated every RepeatEvery up to RepeatUntil, with an optional caption.
/// </summary>
public class ChartPlotBand : AvaloniaObject
{
    public static readonly StyledProperty<double> StartProperty = AvaloniaProperty.Register<ChartPlotBand, double>(nameof(Start), double.NaN);
    public static readonly StyledProperty<double> EndProperty = AvaloniaProperty.Register<ChartPlotBand, double>(nameof(End), double.NaN);
    public static readonly StyledProperty<IBrush?> FillProperty = AvaloniaProperty.Register<ChartPlotBand, IBrush?>(nameof(Fill));
    public static readonly StyledProperty<IBrush?> StrokeProperty = AvaloniaProperty.Register<ChartPlotBand, IBrush?>(nameof(Stroke));
    public static readonly StyledProperty<double> StrokeThicknessProperty = AvaloniaProperty.Register<ChartPlotBand, double>(nameof(StrokeThickness), 1.0);
    public static readonly StyledProperty<double> OpacityProperty = AvaloniaProperty.Register<ChartPlotBand, double>(nameof(Opacity), 1.0);
    public static readonly StyledProperty<bool> IsVisibleProperty = AvaloniaProperty.Register<ChartPlotBand, bool>(nameof(IsVisible), true);
    public static readonly StyledProperty<bool> RenderAboveSeriesProperty = AvaloniaProperty.Register<ChartPlotBand, bool>(nameof(RenderAboveSeries));
    public static readonly StyledProperty<bool> IsRepeatingProperty = AvaloniaProperty.Register<ChartPlotBand, bool>(nameof(IsRepeating));
    public static readonly StyledProperty<double> RepeatEveryProperty = AvaloniaProperty.Register<ChartPlotBand, double>(nameof(RepeatEvery), double.NaN);
    public static readonly StyledProperty<double> RepeatUntilProperty = AvaloniaProperty.Register<ChartPlotBand, double>(nameof(RepeatUntil), double.NaN);
    public static readonly StyledProperty<string?> TextProperty = AvaloniaProperty.Register<ChartPlotBand, string?>(nameof(Text));
    public static readonly StyledProperty<double> TextFontSizeProperty = AvaloniaProperty.Register<ChartPlotBand, double>(nameof(TextFontSize), 11.0);
    public static readonly StyledProperty<IBrush?> ForegroundProperty = AvaloniaProperty.Register<ChartPlotBand, IBrush?>(nameof(Foreground));
    public static readonly StyledProperty<PlotBandTextAlignment> HorizontalTextAlignmentProperty =
        AvaloniaProperty.Register<ChartPlotBand, PlotBandTextAlignment>(nameof(HorizontalTextAlignment), PlotBandTextAlignment.Center);
    public static readonly StyledProperty<PlotBandTextAlignment> VerticalTextAlignmentProperty =
        AvaloniaProperty.Register<ChartPlotBand, PlotBandTextAlignment>(nameof(VerticalTextAlignment), PlotBandTextAlignment.Center);

    public double Start { get => GetValue(StartProperty); set => SetValue(StartProperty, value); }
    public double End { get => GetValue(EndProperty); set => SetValue(EndProperty, value); }
    public IBrush? Fill { get => GetValue(FillProperty); set => SetValue(FillProperty, value); }
    public IBrush? Stroke { get => GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }
    public double StrokeThickness { get => GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }
    public double Opacity { get => GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
    public bool IsVisible { get => GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
    public bool RenderAboveSeries { get => GetValue(RenderAboveSeriesProperty); set => SetValue(RenderAboveSeriesProperty, value); }
    public bool IsRepeating { get => GetValue(IsRepeatingProperty); set => SetValue(IsRepeatingProperty, value); }
    public double RepeatEvery { get => GetValue(RepeatEveryProperty); set => SetValue(RepeatEveryProperty, value); }
    public double RepeatUntil { get => GetValue(RepeatUntilProperty); set => SetValue(RepeatUntilProperty, value); }
    public string? Text { get => GetValue(TextProperty); set => SetValue(TextProperty, value); }
    public double TextFontSize { get => GetValue(TextFontSizeProperty); set => SetValue(TextFontSizeProperty, value); }
    public IBrush? Foreground { get => GetValue(ForegroundProperty); set => SetValue(ForegroundProperty, value); }
    public PlotBandTextAlignment HorizontalTextAlignment { get => GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
    public PlotBandTextAlignment VerticalTextAlignment { get => GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
}
