namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// A session add-on that hands the entry its credentials from its own settings text (null when it holds none).
    /// </summary>
    public interface ISessionAddOn4
    {
        string GetDomain(string parameters);

        string GetPassword(string parameters);

        string GetUserName(string parameters);
    }
}
