/*
 * Holds one CSV row's values in an array whose length is fixed at creation; a null array becomes
 * an empty one.
 */
namespace Daldevel.RemoteDesktopManager.Business;

public sealed class CsvRow(string?[]? values)
{
    private readonly string?[] values = values ?? [];

    /// <summary>
    /// Creates a row of the given length with every slot null.
    /// </summary>
    public CsvRow(int columnCount) : this(new string[columnCount])
    {
    }

    public string?[] Values => values;

    public void SetValue(int idx, string? value)
    {
        // Indexes past the end are silently ignored rather than growing the row.
        if (idx >= values.Length)
        {
            return;
        }
        values[idx] = value;
    }
}
