namespace Avalonia.Controls
{
    /// <summary>
    /// Continuous shows one flowing surface; PageLayout splits content into pages.
    /// </summary>
    public enum DocumentViewMode
    {
        Continuous = 0,
        PageLayout = 1,

        // The editor's names for the page layout.
        Paged = PageLayout,
        Paginated = PageLayout,
    }
}
