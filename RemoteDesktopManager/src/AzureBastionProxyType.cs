namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How an Azure Bastion entry reaches Azure: directly, through the system's own proxy, or through the HTTP or
    /// HTTPS proxy the entry names.
    /// </summary>
    public enum AzureBastionProxyType
    {
        None,
        Native,
        Http,
        Https,
    }
}
