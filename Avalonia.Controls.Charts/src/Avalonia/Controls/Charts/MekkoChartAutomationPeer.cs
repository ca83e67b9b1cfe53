/*
 * Exposes a MekkoChart to UI automation as a custom control with a fixed class name and help text,
 * using the chart's title as its accessible name when one is set.
 */
using Avalonia;
using Avalonia.Automation.Peers;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// Automation peer for MekkoChart.
    /// </summary>
    internal class MekkoChartAutomationPeer : ChartAutomationPeer
    {
        internal MekkoChartAutomationPeer(MekkoChart owner) : base(owner) { }

        protected override AutomationControlType GetAutomationControlTypeCore() =>
            AutomationControlType.Custom;

        protected override string GetClassNameCore() => "MekkoChart";

        protected override string? GetNameCore()
        {
            // The cast holds because the only constructor takes a MekkoChart.
            var chart = (MekkoChart)Owner;
            if (!string.IsNullOrEmpty(chart.Title))
                return chart.Title;
            // A null or empty title falls back to the name from ChartAutomationPeer.
            return base.GetNameCore();
        }

        protected override string? GetHelpTextCore() =>
            "Marimekko chart showing market share with variable-width bars";
    }
}
