/*
 * Presents a ParliamentChart to automation clients as a custom control. Its name states the
 * chart's TotalSeats and, when Parties is non-empty, appends each party as "Name: Seats", joined
 * by commas.
 */
using System.Linq;

using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;

/// <summary>
/// Automation peer for <see cref="ParliamentChart"/>.
/// </summary>
internal class ParliamentChartAutomationPeer(ParliamentChart owner) : ChartAutomationPeer(owner)
{
    protected override string GetClassNameCore()
    {
        return nameof(ParliamentChart);
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Custom;
    }

    protected override string? GetNameCore()
    {
        var chart = (ParliamentChart)Owner;
        var parties = chart.Parties;
        
        // With no parties, the name ends after the seat count with no trailing period.
        if (parties.Count > 0)
        {
            var partyInfo = string.Join(", ", parties.Select(p => $"{p.Name}: {p.Seats}"));
            return $"Parliament Chart showing {chart.TotalSeats} seats. {partyInfo}";
        }
        
        return $"Parliament Chart showing {chart.TotalSeats} seats";
    }
}
