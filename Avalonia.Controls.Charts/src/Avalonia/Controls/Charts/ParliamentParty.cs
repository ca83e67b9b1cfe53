using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Represents a political party in the parliament chart.
/// </summary>
public class ParliamentParty
{
    /// <summary>
    /// Gets or sets the number of seats for this party.
    /// </summary>
    public int Seats { get; set; }

    /// <summary>
    /// Gets or sets the name of the party.
    /// </summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the color of the party.
    /// </summary>
    public Color Color { get; set; } = Colors.Gray;
}
