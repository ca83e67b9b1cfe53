/*
 * Exposes a CarpetPlot to accessibility tools as an image with a fixed class name; its name comes
 * from the base peer.
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;

internal class CarpetPlotAutomationPeer : ChartAutomationPeer
{
    internal CarpetPlotAutomationPeer(CarpetPlot owner) 
        : base(owner)
    {
    }

    protected override string GetClassNameCore()
    {
        return "CarpetPlot";
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Image;
    }
}
