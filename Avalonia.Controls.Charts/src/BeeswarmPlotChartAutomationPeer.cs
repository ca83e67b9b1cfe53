/*
 * Exposes the chart to accessibility tools with a fixed class name and the chart Title as its
 * name, falling back to "Beeswarm Plot Chart".
 */
using Avalonia.Controls.Charts;

internal class BeeswarmPlotChartAutomationPeer : ChartAutomationPeer
{
    internal BeeswarmPlotChartAutomationPeer(BeeswarmPlotChart owner) : base(owner)
    {
    }

    protected override string GetClassNameCore() => "BeeswarmPlotChart";

    protected override string GetNameCore() => string.IsNullOrEmpty(((BeeswarmPlotChart)Owner).Title) ? "Beeswarm Plot Chart" : ((BeeswarmPlotChart)Owner).Title;
}
