/*
 * Presents the ternary chart to automation clients as an image whose class name is TernaryChart.
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;

internal class TernaryChartAutomationPeer : ChartAutomationPeer
{
    internal TernaryChartAutomationPeer(TernaryChart owner)
        : base(owner)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore() =>
        AutomationControlType.Image;

    protected override string GetClassNameCore() =>
        nameof(TernaryChart);
}
