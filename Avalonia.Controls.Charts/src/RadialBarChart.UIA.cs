/*
 * Exposes a RadialBarChart to UI Automation as a custom control, reporting its class name, a fixed
 * help text and the chart's title as its name when a title is set.
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;

// UIA integration for RadialBarChart
internal class RadialBarChartAutomationPeer : ChartAutomationPeer
{
    internal RadialBarChartAutomationPeer(RadialBarChart owner)
        : base(owner)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Custom;
    }

    protected override string GetClassNameCore()
    {
        return nameof(RadialBarChart);
    }

    protected override string? GetNameCore()
    {
        var chart = (RadialBarChart)Owner;
        // A null or empty Title falls back to the name supplied by the base peer.
        if (!string.IsNullOrEmpty(chart.Title))
        {
            return chart.Title;
        }
        return base.GetNameCore();
    }

    protected override string? GetHelpTextCore()
    {
        return "Radial bar chart displaying values as circular arcs";
    }
}
