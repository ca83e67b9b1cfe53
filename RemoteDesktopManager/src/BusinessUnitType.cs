namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The kind of a business unit.
    /// </summary>
    public enum BusinessUnitType
    {
        None,
    }
}
