/*
 * Exposes ChartRangeSelector to accessibility clients as a slider, reporting the class name
 * ChartRangeSelector; all other automation behaviour comes from ControlAutomationPeer.
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls;
using Avalonia.Controls.Charts;

internal class ChartRangeSelectorAutomationPeer : ControlAutomationPeer
{
    internal ChartRangeSelectorAutomationPeer(ChartRangeSelector owner) : base(owner) { }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Slider;
    }

    protected override string GetClassNameCore()
    {
        return "ChartRangeSelector";
    }
}
