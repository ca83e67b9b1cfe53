namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Constants of the keyword lists.
    /// </summary>
    public static class RemoteConstants
    {
        /// <summary>Separates the keywords of a keywords string (KeywordsManager splits them on spaces).</summary>
        public const string Separator = " ";
    }
}
