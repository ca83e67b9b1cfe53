namespace SessionLogs
{
    /// <summary>
    /// The SessionLogs copies (another version's) read their hidden strings (nib names, observed keys) by
    /// number through LocalizedStrings: the same accessor as the front end's A, each number its own string.
    /// </summary>
    internal static class LocalizedStrings
    {
        public static string GetLocalizedString(int id) => global::A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(id);
    }
}
