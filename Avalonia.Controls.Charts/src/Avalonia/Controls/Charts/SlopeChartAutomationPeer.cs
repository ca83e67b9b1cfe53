/*
 * Exposes the slope chart to UI automation as a custom control with a fixed class name and help
 * text. Its name is the chart's Title when one is set; otherwise the base peer's name is used.
 */
using Avalonia.Automation.Peers;

namespace Avalonia.Controls.Charts
{
    internal class SlopeChartAutomationPeer : ChartAutomationPeer
    {
        internal SlopeChartAutomationPeer(SlopeChart owner) : base(owner) { }
        protected override AutomationControlType GetAutomationControlTypeCore() => AutomationControlType.Custom;
        protected override string? GetClassNameCore() => "SlopeChart";
        protected override string? GetNameCore()
        {
            var owner = (SlopeChart)Owner;
            if (!string.IsNullOrEmpty(owner.Title)) return owner.Title!;
            return base.GetNameCore();
        }
        protected override string? GetHelpTextCore() => $"Slope chart showing change between two points";
    }
}
