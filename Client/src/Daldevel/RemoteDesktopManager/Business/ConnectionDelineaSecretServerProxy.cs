namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Delinea Secret Server proxy's cached target in the form the GTK SSH view reads when it
    /// reconnects. This version keeps an SSH-over-Delinea-proxy entry's target machine in
    /// Terminal.Host (SSHOverDelineaSecretServerProxyConnectionTypeDescriptor) and caches no secret:
    /// the machine is Terminal.Host, the secret id 0.
    /// </summary>
    internal static class ConnectionDelineaSecretServerProxy
    {
        extension(Connection connection)
        {
            public (string CachedMachineName, int CachedSecretId) DelineaSecretServerProxy => (connection.Terminal.Host, 0);
        }
    }
}
