namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Kinds of entry that can be created; All is the zero value.
    /// </summary>
    public enum FabNewEntryType
    {
        All,
        RDP,
        SSH,
        Group
        // ReSharper disable once InconsistentNaming
        ,UsernamePassword
    }
}
