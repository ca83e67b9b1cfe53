/*
 * Reports a PolarAreaChart to accessibility clients as a custom control with fixed help text,
 * using the chart's Title as its name when one is set.
 */
using Avalonia.Automation.Peers;

namespace Avalonia.Controls.Charts;

internal class PolarAreaChartAutomationPeer : ChartAutomationPeer
{
    internal PolarAreaChartAutomationPeer(PolarAreaChart owner) : base(owner) { }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Custom;
    }

    protected override string GetClassNameCore()
    {
        return nameof(PolarAreaChart);
    }

    protected override string GetNameCore()
    {
        var chart = (PolarAreaChart)Owner;
        // Without a title, the name comes from the base peer.
        if (!string.IsNullOrEmpty(chart.Title))
        {
            return chart.Title!;
        }
        return base.GetNameCore();
    }

    protected override string GetHelpTextCore()
    {
        return "Polar area chart showing data as segments extending from center";
    }
}
