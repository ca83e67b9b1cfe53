/*
 * Exposes the chart to UI automation as a custom control with class name "NetworkChart" and fixed
 * help text.
 */
using Avalonia.Automation.Peers;

namespace Avalonia.Controls.Charts;

internal class NetworkChartAutomationPeer : ChartAutomationPeer
{
    internal NetworkChartAutomationPeer(NetworkChart owner) : base(owner)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Custom;
    }

    protected override string GetClassNameCore()
    {
        return "NetworkChart";
    }

    protected override string GetNameCore()
    {
        var chart = (NetworkChart)Owner;
        // A non-empty Title becomes the automation name; otherwise the base name is used.
        if (!string.IsNullOrEmpty(chart.Title))
        {
            return chart.Title;
        }
        return base.GetNameCore();
    }

    protected override string? GetHelpTextCore()
    {
        return $"Network chart showing nodes and connections";
    }
}
