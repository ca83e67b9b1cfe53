namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Which credentials the default proxy uses: the ones that match the proxy (the system's), none, or the
    /// user name, domain and password of the proxy settings.
    /// </summary>
    public enum ProxyCredentialSettingType
    {
        MatchProxy,
        NoCredentials,
        Custom
    }
}
