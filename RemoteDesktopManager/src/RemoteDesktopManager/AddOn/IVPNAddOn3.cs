namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// A VPN add-on that also reads its credentials and reads and writes its host in its settings text.
    /// </summary>
    public interface IVPNAddOn3
    {
        string GetDomain(string parameters);

        string GetHost(string parameters);

        string GetPassword(string parameters);

        string GetUserName(string parameters);

        string SetHost(string parameters, string host);
    }
}
