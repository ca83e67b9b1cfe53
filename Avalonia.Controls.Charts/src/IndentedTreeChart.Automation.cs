/*
 * Exposes the indented tree chart to accessibility tools as a custom control with a fixed class
 * name and help text. Its name comes from the title when one is set.
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;

/// <summary>
/// Automation peer for IndentedTreeChart control to expose accessibility information
/// </summary>
internal class IndentedTreeChartAutomationPeer : ChartAutomationPeer
{
    internal IndentedTreeChartAutomationPeer(IndentedTreeChart owner) 
        : base(owner)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Custom;
    }

    protected override string GetClassNameCore()
    {
        return "IndentedTreeChart";
    }

    protected override string GetNameCore()
    {
        // An empty or null title falls back to the base peer's name.
        var chart = (IndentedTreeChart)Owner;
        if (!string.IsNullOrEmpty(chart.Title))
            return chart.Title;
        return base.GetNameCore();
    }

    protected override string GetHelpTextCore()
    {
        return "Indented tree chart showing hierarchy as outline list";
    }

}
