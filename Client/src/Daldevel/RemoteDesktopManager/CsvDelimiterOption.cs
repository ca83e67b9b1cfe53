namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The field separator of a CSV import; Custom takes the character the user types.
    /// </summary>
    public enum CsvDelimiterOption
    {
        Comma,
        Semicolon,
        Custom,
    }
}
