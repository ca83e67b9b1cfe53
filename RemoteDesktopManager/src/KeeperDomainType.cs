namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Where the domain of a Keeper credential comes from: the record, or the value the entry
    /// overrides it with.
    /// </summary>
    public enum KeeperDomainType
    {
        Default,
        CustomField,
        Override,
    }
}
