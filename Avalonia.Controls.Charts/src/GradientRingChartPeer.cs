/*
 * Automation peer that reports the gradient ring chart as an image. Its name comes from the chart
 * title when the title is not null, and it gives a fixed help text.
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;

/// <summary>
/// Exposes automation semantics for <see cref="GradientRingChart"/>.
/// </summary>
internal class GradientRingChartPeer : ChartAutomationPeer

{
    internal GradientRingChartPeer(GradientRingChart owner) : base(owner)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
        => AutomationControlType.Image;

    protected override string GetClassNameCore() => "GradientRingChart";

    protected override string? GetNameCore()
    {
        var owner = (GradientRingChart)Owner;
        // Only a null Title falls back to the base name, so an empty title is reported as empty.
        return owner.Title ?? base.GetNameCore();
    }

    protected override string? GetHelpTextCore()
        => "Gradient ring chart displaying progress as a colored arc";
}
