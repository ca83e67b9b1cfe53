/*
 * Exposes the chart to accessibility tools as a group with a fixed class name and help text, using
 * the chart's Title as its name when set and the base name otherwise.
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;

internal class CirclePackingChartAutomationPeer : ChartAutomationPeer
{
    internal CirclePackingChartAutomationPeer(CirclePackingChart owner) : base(owner) { }

    protected override AutomationControlType GetAutomationControlTypeCore() => AutomationControlType.Group;

    protected override string GetClassNameCore() => "CirclePackingChart";

    protected override string? GetNameCore()
    {
        var chart = (CirclePackingChart)Owner;
        return !string.IsNullOrEmpty(chart.Title) ? chart.Title : base.GetNameCore();
    }

    protected override string GetHelpTextCore() => "Circle packing chart showing nested hierarchy as circles";
}
