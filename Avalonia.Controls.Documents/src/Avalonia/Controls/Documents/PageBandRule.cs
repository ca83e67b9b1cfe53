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

        // Other names the serializers and editor actions use for the same rules.
        All = Default,
        AllPages = Default,
        Any = Default,
        Always = Default,
        First = FirstPage,
        FirstPageDifferent = FirstPage,
        Even = EvenPage,
        EvenPages = EvenPage,
    }
}
