/*
 * Gives the map an automation peer that reports the class name "ShapeMap" and a custom control
 * type, and inherits all other behavior.
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;

internal class MapAutomationPeerBase : ChartAutomationPeer
{
    internal MapAutomationPeerBase(ShapeMap owner) : base(owner)
    {
    }

    protected override string GetClassNameCore() => "ShapeMap";

    protected override AutomationControlType GetAutomationControlTypeCore() => AutomationControlType.Custom;
}
