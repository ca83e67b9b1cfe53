/*
 * Exposes the Pareto chart to UI automation as a custom control with a fixed class name and help
 * text. Its name is the chart title when one is set; otherwise the base peer supplies the name.
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;

/// <summary>Automation peer for the Pareto chart.</summary>
internal class ParetoChartAutomationPeer : ChartAutomationPeer
{
    internal ParetoChartAutomationPeer(ParetoChart owner) : base(owner) { }

    protected override AutomationControlType GetAutomationControlTypeCore()
        => AutomationControlType.Custom;

    protected override string? GetClassNameCore()
        => "ParetoChart";

    protected override string? GetNameCore()
    {
        var chart = (ParetoChart)Owner;
        return string.IsNullOrEmpty(chart.Title) ? base.GetNameCore() : chart.Title;
    }

    protected override string? GetHelpTextCore()
        => "Pareto chart combining bar chart with cumulative percentage line";
}
