/*
 * Exposes ChartLegend to accessibility clients as a List control, with the fixed class name
 * ChartLegend and the fixed name Chart Legend.
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls;
using Avalonia.Controls.Charts;

internal class ChartLegendAutomationPeer : ControlAutomationPeer
{
    internal ChartLegendAutomationPeer(ChartLegend owner)
        : base(owner)
    {
    }

    protected override string GetClassNameCore() => "ChartLegend";

    protected override AutomationControlType GetAutomationControlTypeCore() => AutomationControlType.List;

    protected override string GetNameCore() => "Chart Legend";
}
