namespace Avalonia.Controls.Charts;

/// <summary>
/// A series that a <see cref="FinancialChart"/> draws over its candles, on the chart's own date
/// slots and price scale.
/// </summary>
public interface IFinancialChartOverlaySeries
{
    void RenderFinancialOverlay(in FinancialOverlayRenderContext context);
}
