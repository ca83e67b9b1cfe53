/*
 * Exposes the sparkline to UI automation as a custom control. It reports the chart's Title as its
 * name when one is set, otherwise the base name, along with fixed class-name and help text.
 */
using Avalonia.Automation.Peers;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Automation peer for <see cref="SparklineChart"/>.
/// </summary>
internal class SparklineChartAutomationPeer : ChartAutomationPeer
{
    internal SparklineChartAutomationPeer(SparklineChart owner) : base(owner) { }

    protected override AutomationControlType GetAutomationControlTypeCore() => AutomationControlType.Custom;
    protected override string GetClassNameCore() => nameof(SparklineChart);

    protected override string GetNameCore()
    {
        var chart = (SparklineChart)Owner;
        if (!string.IsNullOrEmpty(chart.Title)) return chart.Title;
        return base.GetNameCore();
    }

    protected override string GetHelpTextCore() => "Compact inline sparkline chart showing trends";
}
