namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// A boolean attribute's value in the Active Directory property editor: not set, true or false.
    /// </summary>
    public enum ActiveDirectoryBooleanValue
    {
        None,
        True,
        False,
    }
}
