namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The entry property a synchronized field writes to. None (and its synonyms) keeps the field's default
    /// property; the others name a property path of the entry, with '_' standing for '.' (Putty_LoginName is
    /// Putty.LoginName).
    /// </summary>
    public enum SyncMatchingField
    {
        None,
        Name,
        Description,
        Host,
        IDInt,
        Putty_LoginName,
        WebBrowser_Url,
        DataEntry_Url,
        Nothing = None,
        DoNotUse = None,
        DefaultYes = None,
        PuttyLoginName = Putty_LoginName,
        WebBrowserUrl = WebBrowser_Url,
        DataEntryUrl = DataEntry_Url,
    }
}
