namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// An entry as the add-ons see it.
    /// </summary>
    public interface ISession
    {
    }
}
