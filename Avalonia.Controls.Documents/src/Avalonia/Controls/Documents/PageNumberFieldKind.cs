namespace Avalonia.Controls.Documents
{
    /// <summary>
    /// Which page value a page-number field shows.
    /// </summary>
    public enum PageNumberFieldKind
    {
        CurrentPage = 0,
        PageCount = 1,

        /// <summary>The current page, under the name the XAML reader uses.</summary>
        PageNumber = CurrentPage,

        /// <summary>The page count, under the names the RTF writer and the editor use.</summary>
        TotalPageCount = PageCount,
        Pages = PageCount,
        Page = CurrentPage,
    }
}
