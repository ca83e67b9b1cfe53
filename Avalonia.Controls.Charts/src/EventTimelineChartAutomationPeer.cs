/*
 * Exposes the chart to UI automation as a custom control, naming it by its Title when set and
 * otherwise by the base peer's name, with a fixed class name and help text.
 */
using Avalonia.Automation.Peers;
using Avalonia.Automation;
using Avalonia.Controls.Charts;

/// <summary>
/// Automation peer for EventTimelineChart
/// </summary>
internal class EventTimelineChartAutomationPeer(EventTimelineChart owner) : ChartAutomationPeer(owner)
{
    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Custom;
    }

    protected override string GetClassNameCore()
    {
        return "EventTimelineChart";
    }

    protected override string GetNameCore()
    {
        var chart = (EventTimelineChart)Owner;
        if (!string.IsNullOrEmpty(chart.Title))
            return chart.Title;
        return base.GetNameCore();
    }

    protected override string GetHelpTextCore()
    {
        return "Event timeline showing events along a time axis";
    }
}
