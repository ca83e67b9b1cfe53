namespace Avalonia.Controls.Charts;

/// <summary>
/// Represents matrix data for matrix charts.
/// </summary>
/// <param name="Label">The row label for the matrix.</param>
/// <param name="Values">The array of boolean values for the row.</param>
public record MatrixRowData(string Label, bool[] Values);
