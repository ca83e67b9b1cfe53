/*
 * Exposes MosaicChart to accessibility clients as a custom control with a fixed class name and
 * help text. It reports the chart's Title as its name and falls back to the base peer's name when
 * Title is null or empty.
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;

internal class MosaicChartAutomationPeer : ChartAutomationPeer
{
    internal MosaicChartAutomationPeer(MosaicChart owner) : base(owner)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
        => AutomationControlType.Custom;

    protected override string GetClassNameCore()
        => "MosaicChart";

    protected override string GetNameCore()
    {
        var chart = (MosaicChart)Owner;
        if (!string.IsNullOrEmpty(chart.Title))
            return chart.Title;
        return base.GetNameCore();
    }

    protected override string GetHelpTextCore()
        => "Mosaic chart showing categorical data relationships";
}
