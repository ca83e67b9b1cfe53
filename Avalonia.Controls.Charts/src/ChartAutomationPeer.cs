/*
 * Exposes a chart to accessibility tools as a custom control, named by its title when one is set,
 * with help text built from its type name.
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;

class ChartAutomationPeer(ChartBase owner) : ControlAutomationPeer(owner)
{
    protected override AutomationControlType GetAutomationControlTypeCore() => AutomationControlType.Custom;

    protected override string GetClassNameCore() => Owner.GetType().Name;

    protected override string GetNameCore()
    {
        var chart = (ChartBase)Owner;

        // An empty or null title falls back to the base peer's name.
        if (!string.IsNullOrEmpty(chart.Title))
        {
            return chart.Title;
        }

        return base.GetNameCore();
    }

    protected override string GetHelpTextCore()
    {
        var chart = (ChartBase)Owner;
        // For example, "LineChart" becomes "Line Chart".
        var chartType = Owner.GetType().Name.Replace("Chart", " Chart");

        if (!string.IsNullOrEmpty(chart.Title))
        {
            return $"{chartType}: {chart.Title}";
        }

        return chartType;
    }
}
