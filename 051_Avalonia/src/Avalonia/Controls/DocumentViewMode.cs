namespace Avalonia.Controls
{
    /// <summary>
    /// Continuous shows one flowing surface; PageLayout splits content into pages.
    /// </summary>
    public enum DocumentViewMode
    {
        Continuous = 0,
        PageLayout = 1,
    }
}
