/*
 * Describes a NightingaleRoseChart to Avalonia UI automation as a custom control, reporting the
 * chart's class name, a fixed help text, and a name taken from the chart's Title.
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;

internal class NightingaleRoseChartAutomationPeer : ChartAutomationPeer
{
    internal NightingaleRoseChartAutomationPeer(NightingaleRoseChart owner) : base(owner)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Custom;
    }

    protected override string GetClassNameCore()
    {
        return nameof(NightingaleRoseChart);
    }

    protected override string GetNameCore()
    {
        var owner = (NightingaleRoseChart)Owner;
        // A null or empty Title falls back to the base peer's name, so the chart is never
        // announced with a blank name.
        return !string.IsNullOrEmpty(owner.Title) ? owner.Title : base.GetNameCore();
    }

    protected override string GetHelpTextCore()
    {
        return "Nightingale rose chart showing values with equal angles and variable radii";
    }
}
