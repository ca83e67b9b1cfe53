using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Deduplicates PDF extended-graphics-state resources: one named state per distinct fill alpha level.
/// </summary>
internal sealed class ExtGStateRegistry
{
    /// <summary>Distinct alpha levels with their dictionary names, in first-use order.</summary>
    public IReadOnlyList<(string Name, double Alpha)> States => _alphaStates;

    /// <summary>Returns the resource name for a fill alpha in [0, 1]; null means fully opaque and needs no state.</summary>
    public string? GetStateName(double alpha)
    {
        if (alpha >= 0.999)
            return null;

        // Alphas are rounded to thousandths, so values within 0.0005 share one state; e.g. 128/255
        // gives level 502, stored as 0.502.
        var level = (int)System.Math.Round(System.Math.Clamp(alpha, 0.0, 1.0) * 1000);

        if (_alphaNames.TryGetValue(level, out var existing))
            return existing;

        // The count grows with each new level, so GS names are unique and match the order of
        // States.
        var name = $"GS{_alphaStates.Count + 1}";
        _alphaNames.Add(level, name);
        _alphaStates.Add((name, level / 1000.0));
        return name;
    }

    /// <summary>Formats an alpha double for use inside an /ExtGState dictionary.</summary>
    public static string FormatDecimal(double value) => (value).ToString("0.###", CultureInfo.InvariantCulture);

    private readonly Dictionary<int, string> _alphaNames = new();
    private readonly List<(string Name, double Alpha)> _alphaStates = new();
}
