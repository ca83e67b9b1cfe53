/*
 * Exposes the chart to accessibility tools as a custom control named after its class, with fixed
 * help text. Its accessible name is the chart's Title when one is set and otherwise whatever the
 * base peer supplies.
 */
using Avalonia.Automation.Peers;

namespace Avalonia.Controls.Charts;

internal class ChordDiagramChartAutomationPeer : ChartAutomationPeer
{
    internal ChordDiagramChartAutomationPeer(ChordDiagramChart owner) : base(owner)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Custom;
    }

    protected override string GetClassNameCore()
    {
        return nameof(ChordDiagramChart);
    }

    protected override string? GetNameCore()
    {
        var owner = (ChordDiagramChart)Owner;
        if (!string.IsNullOrEmpty(owner.Title))
            return owner.Title;

        return base.GetNameCore();
    }

    protected override string? GetHelpTextCore()
    {
        return "Chord diagram showing relationships between entities";
    }
}
