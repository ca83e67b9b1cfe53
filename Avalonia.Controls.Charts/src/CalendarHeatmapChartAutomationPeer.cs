/*
 * Exposes a CalendarHeatmapChart to accessibility tools as a custom control type with a fixed
 * class name and help text, and names it after the chart title when one is set.
 */
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;
using Avalonia.Media;
using Avalonia.Metadata;

internal class CalendarHeatmapChartAutomationPeer : ChartAutomationPeer
{
    internal CalendarHeatmapChartAutomationPeer(CalendarHeatmapChart owner) 
        : base(owner)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Custom;
    }

    protected override string GetClassNameCore()
    {
        return "CalendarHeatmapChart";
    }

    protected override string GetNameCore()
    {
        var chart = (CalendarHeatmapChart)Owner;
        // A null or empty title falls back to whatever name the base peer reports.
        return !string.IsNullOrEmpty(chart.Title) ? chart.Title : base.GetNameCore();
    }

    protected override string GetHelpTextCore()
    {
        return "Calendar heatmap showing activity intensity over time";
    }
}
