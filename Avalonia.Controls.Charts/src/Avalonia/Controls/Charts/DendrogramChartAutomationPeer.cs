/*
 * Exposes DendrogramChart to accessibility tools as an image-type control named after the chart
 * type, inheriting everything else from ChartAutomationPeer.
 */
using Avalonia.Automation.Peers;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Automation peer for DendrogramChart control.
/// </summary>
internal class DendrogramChartAutomationPeer(DendrogramChart owner) : ChartAutomationPeer(owner)
{
    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Image;
    }

    protected override string GetClassNameCore()
    {
        return nameof(DendrogramChart);
    }
}
