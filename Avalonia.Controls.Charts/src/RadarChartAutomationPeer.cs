using System;
using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;

/// <summary>
/// Automation peer exposing a radar chart to accessibility clients.
/// </summary>
internal class RadarChartAutomationPeer : ChartAutomationPeer
{
    internal RadarChartAutomationPeer(RadarChart owner) : base(owner)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Custom;
    }

    protected override string GetClassNameCore()
    {
        return "RadarChart";
    }

    /// <summary>
    /// Uses the chart title when set so accessibility clients read a meaningful name.
    /// </summary>
    protected override string? GetNameCore()
    {
        var chart = (RadarChart)Owner;
        if (!string.IsNullOrEmpty(chart.Title))
        {
            return chart.Title;
        }
        return base.GetNameCore();
    }

    protected override string? GetHelpTextCore()
    {
        var chart = (RadarChart)Owner;
        // Reports the axis count actually drawn, clamped to a minimum of three.
        return $"Radar chart with {Math.Max(3, chart.AxisCount)} axes and {chart.Series.Count} series";
    }
}
