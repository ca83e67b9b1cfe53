/*
 * Exposes StripPlotChart to accessibility tools under its class name, naming it by Title, or by
 * fixed text when Title is null.
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;

internal class StripPlotChartAutomationPeer : ChartAutomationPeer
{
    internal StripPlotChartAutomationPeer(StripPlotChart owner) : base(owner) { }

    protected override string GetClassNameCore() => nameof(StripPlotChart);

    protected override string GetNameCore()
    {
        var owner = (StripPlotChart)Owner;
        return owner.Title ?? "Strip Plot Chart";
    }
}
