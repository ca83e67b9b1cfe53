/*
 * Exposes the organization chart to UI automation through the shared chart peer, reporting it as
 * an image with class name "OrganizationChart".
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;

internal class OrganizationChartAutomationPeer : ChartAutomationPeer
{
    internal OrganizationChartAutomationPeer(OrganizationChart owner) : base(owner)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Image;
    }

    protected override string GetClassNameCore()
    {
        return "OrganizationChart";
    }
}
