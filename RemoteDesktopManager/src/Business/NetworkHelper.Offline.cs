namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Whether the application goes offline when the network changes, as the advanced preferences set it from the
    /// AutoGoOfflineOnNetworkChange option.
    /// </summary>
    public static class NetworkHelperOffline
    {
        private static bool goOfflineOnNetworkChange;

        extension(NetworkHelper)
        {
            public static bool GoOfflineOnNetworkChange
            {
                get => goOfflineOnNetworkChange;
                set => goOfflineOnNetworkChange = value;
            }
        }
    }
}
