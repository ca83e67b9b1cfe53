namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Where a Pleasant Password Server entry is looked for: anywhere, under one folder, or one entry.
    /// </summary>
    public class PleasantPasswordServerSearchSettings
    {
        public PleasantPasswordServerSearchSettings(PleasantPasswordServerCredentialSearchMode searchMode, string specificEntryID, string specificFolderID)
        {
            SearchMode = searchMode;
            SpecificEntryID = specificEntryID;
            SpecificFolderID = specificFolderID;
        }

        public PleasantPasswordServerCredentialSearchMode SearchMode { get; }

        public string SpecificEntryID { get; }

        public string SpecificFolderID { get; }
    }
}
