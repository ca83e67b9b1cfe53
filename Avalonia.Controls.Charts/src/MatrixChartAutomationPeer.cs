/*
 * Exposes a MatrixChart to UI automation as a group-type element with a fixed class name and help
 * text, naming it after the chart's title.
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;

internal sealed class MatrixChartAutomationPeer : ChartAutomationPeer
{
    internal MatrixChartAutomationPeer(MatrixChart owner) : base(owner)
    {
    }

    protected override string GetClassNameCore() => "MatrixChart";

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Group;
    }

    protected override string GetNameCore()
    {
        // Only a null Title falls back to the fixed name; an empty Title is returned unchanged.
        return ((MatrixChart)Owner).Title ?? "Matrix Chart";
    }

    protected override string? GetHelpTextCore()
    {
        return "Matrix chart displaying data in a grid layout";
    }
}
