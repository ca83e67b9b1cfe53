namespace Daldevel.Server.Managers.Pam.Enums
{
    /// <summary>
    /// The kind of a node of the PAM brokering tree: a folder holds accounts (entries) and other folders.
    /// </summary>
    public enum TreeItemType
    {
        Folder,
        Entry,
    }
}
