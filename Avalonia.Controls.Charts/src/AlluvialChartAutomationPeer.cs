/*
 * Describes an AlluvialChart to UI automation as a custom control with a fixed class name and help
 * text, and uses the chart's title as its name when one is set.
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;

internal class AlluvialChartAutomationPeer : ChartAutomationPeer
{
    internal AlluvialChartAutomationPeer(AlluvialChart owner) : base(owner)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Custom;
    }

    protected override string GetClassNameCore()
    {
        return "AlluvialChart";
    }

    protected override string? GetNameCore()
    {
        var chart = (AlluvialChart)Owner;
        if (!string.IsNullOrEmpty(chart.Title))
        {
            return chart.Title;
        }

        // When the title is null or empty, the name comes from ChartAutomationPeer instead.
        return base.GetNameCore();
    }

    protected override string? GetHelpTextCore()
    {
        return "Alluvial chart showing flow between categories";
    }
}
