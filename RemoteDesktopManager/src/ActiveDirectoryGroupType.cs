namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The type of a new Active Directory group: a security group, or a distribution group.
    /// </summary>
    public enum ActiveDirectoryGroupType
    {
        Security,
        Distribution,
    }
}
