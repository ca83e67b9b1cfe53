/*
 * Reports SpiralTimeline to accessibility clients as an Image with class name SpiralTimeline, and
 * inherits all other behaviour from ChartAutomationPeer.
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;

internal class SpiralTimelineAutomationPeer : ChartAutomationPeer
{
    internal SpiralTimelineAutomationPeer(SpiralTimeline owner)
        : base(owner)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore() => AutomationControlType.Image;

    protected override string GetClassNameCore() => "SpiralTimeline";
}
