/*
 * Exposes a RenkoChart to UI automation as an image with a fixed class name, and leaves everything
 * else to ChartAutomationPeer.
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;

internal class RenkoChartAutomationPeer : ChartAutomationPeer
{
    internal RenkoChartAutomationPeer(RenkoChart owner) : base(owner)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Image;
    }

    protected override string GetClassNameCore()
    {
        return "RenkoChart";
    }
}
