namespace SessionLogs
{
    /// <summary>
    /// The name some SessionLogs copies read their hidden strings by: the same accessor as
    /// LocalizedStrings, each number its own string.
    /// </summary>
    internal static class ResourceStrings
    {
        public static string GetLocalizedString(int id) => LocalizedStrings.GetLocalizedString(id);
    }
}
