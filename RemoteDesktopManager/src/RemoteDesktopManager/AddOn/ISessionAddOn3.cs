namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// A session add-on that keeps credentials in its own settings text: each setter returns the text changed.
    /// </summary>
    public interface ISessionAddOn3
    {
        bool SupportCredentials { get; }

        string SetDomain(string parameters, string domain);

        string SetPassword(string parameters, string password);

        string SetUserName(string parameters, string userName);
    }
}
