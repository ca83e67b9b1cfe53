namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How a search text is matched against a value. Several names stand for the same matching.
    /// </summary>
    public enum SearchItemText
    {
        Contains,
        StartWith,
        EndWith,
        Equals,
        NotContained,
        RegularExpression,
        Empty,
        Contained = Contains,
        Contain = Contains,
        Like = Contains,
        StartsWith = StartWith,
        Starts = StartWith,
        Right = StartWith,
        EndsWith = EndWith,
        Ends = EndWith,
        Left = EndWith,
        Equal = Equals,
        Exact = Equals,
        ContainsNot = NotContained,
        DoesNotContain = NotContained,
        DoesntContains = NotContained,
        NotLike = NotContained,
        All = Contains,
        Is = Equals,
        PadreList = Equals,
        Default = Contains,
    }
}
