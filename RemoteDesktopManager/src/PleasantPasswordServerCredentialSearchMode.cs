namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How a Pleasant Password Server credential is found: by the default search, a specific
    /// credential or entry, within a folder, or by a value.
    /// </summary>
    public enum PleasantPasswordServerCredentialSearchMode
    {
        Default,
        Credential,
        Entry,
        Folder,
        Value,
    }
}
