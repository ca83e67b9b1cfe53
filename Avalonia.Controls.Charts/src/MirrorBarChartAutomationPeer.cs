/*
 * Automation peer that reports the mirror bar chart as a custom control with a fixed class name
 * and help text, taking its name from the chart's Title.
 */
using Avalonia.Automation;
using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;

/// <summary>
/// Exposes MirrorBarChart metadata through the Avalonia automation APIs.
/// </summary>
internal class MirrorBarChartAutomationPeer : ChartAutomationPeer
{
    internal MirrorBarChartAutomationPeer(MirrorBarChart owner)
        : base(owner)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
        => AutomationControlType.Custom;

    protected override string GetClassNameCore()
        => nameof(MirrorBarChart);

    protected override string GetNameCore()
    {
        var owner = (MirrorBarChart)Owner;
        // An empty or null Title falls back to the base peer's name.
        return !string.IsNullOrEmpty(owner.Title) ? owner.Title : base.GetNameCore();
    }

    protected override string GetHelpTextCore()
        => "Mirror bar chart comparing two data sets side by side";
}
