namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// An entry that holds data (credentials, contact, secure note, ...) as the add-ons see it.
    /// </summary>
    public interface ISessionDataEntry
    {
    }
}
