namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// How a private vault entry's name matched the search string.
    /// </summary>
    public enum PrivateSearchStringResultType
    {
        ExactMatch,
        PartialMatch,
    }
}
