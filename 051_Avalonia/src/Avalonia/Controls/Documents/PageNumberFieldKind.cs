namespace Avalonia.Controls.Documents
{
    /// <summary>
    /// Which page value a page-number field shows.
    /// </summary>
    public enum PageNumberFieldKind
    {
        CurrentPage = 0,
        PageCount = 1,
    }
}
