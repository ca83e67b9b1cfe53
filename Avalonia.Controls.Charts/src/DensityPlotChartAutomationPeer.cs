/*
 * Exposes the density plot to UI automation as a custom control, named by the chart title when it
 * has one or else by the base peer, with a fixed help text.
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls;
using Avalonia.Controls.Charts;

internal class DensityPlotChartAutomationPeer : ChartAutomationPeer
{
    internal DensityPlotChartAutomationPeer(DensityPlotChart owner) : base(owner)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore() => AutomationControlType.Custom;

    protected override string GetClassNameCore() => "DensityPlotChart";

    protected override string? GetNameCore()
    {
        var chart = (DensityPlotChart)Owner;
        return !string.IsNullOrEmpty(chart.Title) ? chart.Title : base.GetNameCore();
    }

    protected override string? GetHelpTextCore()
        => "Density plot showing data distribution using kernel density estimation";
}
