namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The group an IT asset type belongs to; the asset summary page lists the groups in this order.
    /// </summary>
    public enum AssetType
    {
        General,
        Computer,
        NetworkEquipment,
        Peripheral,
        Other,
    }
}
