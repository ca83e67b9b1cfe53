/*
 * Gives assistive technology a description of a PieChart: a custom control type, a fixed class
 * name, the chart title as its name when set, and help text naming the chart kind and its series
 * count.
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;
using Avalonia.Media;

/// <summary>
/// AutomationPeer for PieChart providing accessibility support.
/// </summary>
/// <param name="owner">The chart that is associated with this automation peer.</param>
internal class PieChartAutomationPeer(PieChart owner) : ChartAutomationPeer(owner)
{
    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Custom;
    }

    protected override string? GetClassNameCore()
    {
        return "PieChart";
    }

    protected override string? GetNameCore()
    {
        var pieChart = (PieChart)Owner;
        // A null or empty title falls back to the base peer's name.
        if (!string.IsNullOrEmpty(pieChart.Title))
            return pieChart.Title;
        return base.GetNameCore();
    }

    protected override string? GetHelpTextCore()
    {
        var pieChart = (PieChart)Owner;
        var seriesCount = pieChart.Series.Count;
        // A positive InnerRadiusFactor reports "Donut"; zero or negative reports "Pie".
        var chartType = pieChart.InnerRadiusFactor > 0 ? "Donut" : "Pie";
        
        // With no series the count is left out, giving "Pie chart"; three series give "Pie chart
        // with 3 data series".
        if (seriesCount > 0)
            return $"{chartType} chart with {seriesCount} data series";
        
        return $"{chartType} chart";
    }
}
