namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Enumeration of the license type
    /// </summary>
    public enum ApplicationEdition
    {
        Standard,
        Enterprise,
        Free
    }
}
