namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Whether the server asks its users for a second authentication factor.
    /// </summary>
    public enum TwoFactorUsageType
    {
        None,
        Optional,
        Required
    }
}
