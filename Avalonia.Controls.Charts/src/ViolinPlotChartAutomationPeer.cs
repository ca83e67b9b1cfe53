/*
 * Presents the violin plot chart to accessibility tools as a custom control with a fixed class
 * name and help text, named after the chart's title.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;

internal class ViolinPlotChartAutomationPeer : ChartAutomationPeer
{
    internal ViolinPlotChartAutomationPeer(ViolinPlotChart owner)
        : base(owner)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Custom;
    }

    protected override string GetClassNameCore()
    {
        return "ViolinPlotChart";
    }

    protected override string? GetNameCore()
    {
        // Falls back to the base name when the title is null or empty.
        var chart = (ViolinPlotChart)Owner;
        if (!string.IsNullOrEmpty(chart.Title))
            return chart.Title;
        return base.GetNameCore();
    }

    protected override string GetHelpTextCore()
    {
        return "Violin plot chart showing distribution density";
    }
}
