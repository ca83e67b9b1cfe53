/*
 * Exposes a GanttChart to UI automation as a custom control, named by the chart's title when it is
 * non-empty and otherwise by the base peer, with fixed class name and help text.
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;

internal class GanttChartAutomationPeer : ChartAutomationPeer
{
    internal GanttChartAutomationPeer(GanttChart owner) : base(owner)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Custom;
    }

    protected override string GetClassNameCore()
    {
        return "GanttChart";
    }

    protected override string GetNameCore()
    {
        // The cast holds because the only constructor takes a GanttChart as owner.
        var owner = (GanttChart)Owner;
        if (!string.IsNullOrEmpty(owner.Title))
            return owner.Title;
        return base.GetNameCore();
    }

    protected override string GetHelpTextCore()
    {
        return "Gantt chart showing project timeline with task durations";
    }
}
