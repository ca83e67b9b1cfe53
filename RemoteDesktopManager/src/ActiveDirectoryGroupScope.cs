namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The scope of a new Active Directory group: domain local, global or universal.
    /// </summary>
    public enum ActiveDirectoryGroupScope
    {
        Local,
        Global,
        Universal,
    }
}
