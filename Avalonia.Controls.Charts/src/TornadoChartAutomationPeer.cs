using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;

/// <summary>
/// Automation peer for TornadoChart control.
/// 
/// Roles:
/// - AutomationControlType: Custom (Chart)
/// - ClassName: TornadoChart
/// 
/// Patterns:
/// - No patterns implemented yet
/// 
/// Properties:
/// - Name: Title
/// - HelpText: "Tornado chart showing sensitivity analysis"
/// </summary>
internal class TornadoChartAutomationPeer : ChartAutomationPeer
{
    internal TornadoChartAutomationPeer(TornadoChart owner)
        : base(owner)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Custom;
    }

    protected override string GetClassNameCore()
    {
        return "TornadoChart";
    }

    /// <summary>
    /// Falls back to the base name when Title is null or empty.
    /// </summary>
    protected override string? GetNameCore()
    {
        var chart = (TornadoChart)Owner;
        return !string.IsNullOrEmpty(chart.Title) ? chart.Title : base.GetNameCore();
    }

    protected override string? GetHelpTextCore()
    {
        return "Tornado chart showing sensitivity analysis";
    }
}
