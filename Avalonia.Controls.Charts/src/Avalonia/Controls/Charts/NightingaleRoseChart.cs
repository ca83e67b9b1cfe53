using Avalonia.Automation.Peers;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A Nightingale rose: a polar area chart whose sectors share equal angles and whose radii show
/// the values.
/// </summary>
public class NightingaleRoseChart : PolarAreaChart
{
    protected override AutomationPeer OnCreateAutomationPeer() => new NightingaleRoseChartAutomationPeer(this);
}
