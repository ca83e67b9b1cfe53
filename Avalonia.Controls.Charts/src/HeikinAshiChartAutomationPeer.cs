/*
 * Reports a HeikinAshiChart to automation clients as a custom control under its own class name;
 * other behaviour comes from ChartAutomationPeer.
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;

internal class HeikinAshiChartAutomationPeer : ChartAutomationPeer
{
    internal HeikinAshiChartAutomationPeer(HeikinAshiChart owner)
        : base(owner)
    {
    }

    protected override string GetClassNameCore() => nameof(HeikinAshiChart);

    protected override AutomationControlType GetAutomationControlTypeCore() => AutomationControlType.Custom;
}
