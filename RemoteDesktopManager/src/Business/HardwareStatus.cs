namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Where an IT asset stands in its life, from its use to its disposal (see the asset's DisposedDate).
    /// </summary>
    public enum HardwareStatus
    {
        Unknown,
    }
}
