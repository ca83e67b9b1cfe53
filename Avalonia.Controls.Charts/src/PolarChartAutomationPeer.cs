using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;

internal class PolarChartAutomationPeer : ChartAutomationPeer
{
    internal PolarChartAutomationPeer(PolarChart owner) : base(owner)
    {
    }

    protected override string GetClassNameCore() => "PolarChart";

    protected override AutomationControlType GetAutomationControlTypeCore() => AutomationControlType.Custom;

    /// <summary>
    /// The chart title is the accessible name when one is set. A null or empty title falls back to
    /// the base peer's name.
    /// </summary>
    protected override string? GetNameCore()
    {
        var chart = (PolarChart)Owner;
        return !string.IsNullOrEmpty(chart.Title) ? chart.Title : base.GetNameCore();
    }

    protected override string? GetHelpTextCore()
    {
        // Screen readers announce this fixed description as help text.
        return "Polar chart displaying data in a radial coordinate system";
    }
}
