/*
 * Exposes KagiChart to accessibility clients as an image with class name KagiChart, using the
 * chart's Title as its name or the base name when Title is empty.
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;

internal class KagiChartAutomationPeer : ChartAutomationPeer
{
    internal KagiChartAutomationPeer(KagiChart owner) : base(owner) { }

    protected override AutomationControlType GetAutomationControlTypeCore() => AutomationControlType.Image;

    protected override string GetClassNameCore() => nameof(KagiChart);

    protected override string GetNameCore()
    {
        var chart = (KagiChart)Owner;
        return !string.IsNullOrEmpty(chart.Title) ? chart.Title! : base.GetNameCore();
    }
}
