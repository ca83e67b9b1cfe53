namespace Avalonia.Controls.Documents
{
    /// <summary>
    /// Selects which pages a header or footer band applies to.
    /// </summary>
    public enum PageBandRule
    {
        None = 0,
        Default = 1,
        FirstPage = 2,
        EvenPage = 3,
    }
}
