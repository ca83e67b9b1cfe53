namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// A policy that forces a user option on or off, or leaves it to the user (the stored value:
    /// 0 the user decides, 1 off, 2 on).
    /// </summary>
    public enum PolicyPropertyOverride
    {
        Default = 0,
        Disabled = 1,
        Enabled = 2
    }
}
