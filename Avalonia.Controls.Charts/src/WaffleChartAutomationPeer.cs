/*
 * Exposes a waffle chart to accessibility tools as a custom control named by its Title. Its help
 * text reports Value as a whole-number percentage of MaxValue.
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Charts;

internal class WaffleChartAutomationPeer : ChartAutomationPeer
{
    internal WaffleChartAutomationPeer(Avalonia.Controls.Charts.WaffleChart owner) : base(owner)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Custom;
    }

    protected override string GetClassNameCore() => "WaffleChart";

    protected override string? GetNameCore()
    {
        var chart = (Avalonia.Controls.Charts.WaffleChart)Owner;
        if (!string.IsNullOrEmpty(chart.Title))
            return chart.Title;
        return base.GetNameCore();
    }

    protected override string? GetHelpTextCore()
    {
        var chart = (Avalonia.Controls.Charts.WaffleChart)Owner;
        // Returns 0% when MaxValue is zero or less. The value is not clamped, so Value 50 with
        // MaxValue 200 reads "25%".
        var percentage = chart.MaxValue > 0 ? (chart.Value / chart.MaxValue * 100) : 0;
        return $"Waffle chart showing {percentage:F0}% completion";
    }
}
