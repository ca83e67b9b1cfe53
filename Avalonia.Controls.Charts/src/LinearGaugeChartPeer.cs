/*
 * Automation peer that reports the linear gauge as a custom control. Its name is the chart title,
 * or the base name when the title is null or empty. Its help text states whether the gauge is
 * horizontal or vertical.
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;
using Avalonia.Layout;

/// <summary>
/// Exposes automation semantics for <see cref="LinearGaugeChart"/>.
/// </summary>
internal class LinearGaugeChartPeer : ChartAutomationPeer
{
    internal LinearGaugeChartPeer(LinearGaugeChart owner) : base(owner)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
        => AutomationControlType.Custom;

    protected override string GetClassNameCore() => "LinearGaugeChart";

    protected override string? GetNameCore()
    {
        var owner = (LinearGaugeChart)Owner;
        if (!string.IsNullOrEmpty(owner.Title))
        {
            return owner.Title;
        }

        return base.GetNameCore();
    }

    protected override string? GetHelpTextCore()
    {
        // Any orientation other than Horizontal is described as vertical.
        var orientation = ((LinearGaugeChart)Owner).Orientation == Orientation.Horizontal ? "horizontal" : "vertical";
        return $"Linear gauge showing value on a {orientation} scale";
    }
}
