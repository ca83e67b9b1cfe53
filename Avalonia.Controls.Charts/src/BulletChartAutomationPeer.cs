using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;

/// <summary>
/// Automation peer for BulletChart control.
/// 
/// Roles:
/// - AutomationControlType: Custom (Chart)
/// - ClassName: BulletChart
/// 
/// Patterns:
/// - No patterns implemented yet
/// 
/// Properties:
/// - Name: Title
/// - HelpText: "Bullet chart showing performance against target"
/// </summary>
internal class BulletChartAutomationPeer : ChartAutomationPeer
{
    internal BulletChartAutomationPeer(BulletChart owner)
        : base(owner)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Custom;
    }

    protected override string GetClassNameCore()
    {
        return "BulletChart";
    }

    /// <summary>
    /// Falls back to the base name when Title is null or empty.
    /// </summary>
    protected override string? GetNameCore()
    {
        var chart = (BulletChart)Owner;
        return !string.IsNullOrEmpty(chart.Title) ? chart.Title : base.GetNameCore();
    }

    protected override string? GetHelpTextCore()
    {
        return "Bullet chart showing performance against target";
    }
}
