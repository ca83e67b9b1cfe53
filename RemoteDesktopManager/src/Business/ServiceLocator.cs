namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The helpers that the entry settings reach without a service container.
    /// </summary>
    public static class ServiceLocator
    {
        public static ConnectionStringCredentialUpdater ConnectionStringCredentialUpdater { get; set; } = new ConnectionStringCredentialUpdater();
    }
}
