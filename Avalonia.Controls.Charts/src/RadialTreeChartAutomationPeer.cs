/*
 * Exposes a RadialTreeChart to UI automation as a custom control with a fixed class name and help
 * text, reporting the chart's Title as its name when one is set.
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;

internal class RadialTreeChartAutomationPeer : ChartAutomationPeer
{
    internal RadialTreeChartAutomationPeer(RadialTreeChart owner) : base(owner)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Custom;
    }

    protected override string GetClassNameCore()
    {
        return "RadialTreeChart";
    }

    protected override string GetNameCore()
    {
        var chart = (RadialTreeChart)Owner;
        if (!string.IsNullOrEmpty(chart.Title))
        {
            return chart.Title;
        }
        // A null or empty Title falls back to the base peer's name.
        return base.GetNameCore();
    }

    protected override string GetHelpTextCore()
    {
        return "Radial tree chart showing hierarchy in circular layout";
    }
}
