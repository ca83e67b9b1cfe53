/*
 * Reports a CSV import: the connections produced, the parse count, an optional error message, and
 * the numbers of failed and skipped lines. The lengths of those two line arrays give ErrorCount
 * and SkipCount.
 */
namespace Daldevel.RemoteDesktopManager.Business;

public sealed class CsvImportResult
{
    public Connection[] Connections { get; set; } = [];
    public int ErrorCount => ErrorLines.Length;
    public int[] ErrorLines { get; set; } = [];
    public string? ErrorMessage { get; set; }
    public int ParseCount { get; set; }
    public int SkipCount => SkippedLines.Length;
    public int[] SkippedLines { get; set; } = [];
}
