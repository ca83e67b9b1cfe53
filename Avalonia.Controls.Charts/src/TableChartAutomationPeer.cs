/*
 * Gives assistive technology a fixed class name, the custom control type, the chart's Title as its
 * name with a fixed fallback, and fixed help text.
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;

internal class TableChartAutomationPeer : ChartAutomationPeer
{
    internal TableChartAutomationPeer(TableChart owner) : base(owner)
    {
    }

    protected override string GetClassNameCore()
    {
        return "TableChart";
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Custom;
    }

    protected override string GetNameCore()
    {
        return ((TableChart)Owner).Title ?? "Table Chart";
    }

    protected override string GetHelpTextCore()
    {
        return "Table chart displaying data in a tabular layout";
    }
}
