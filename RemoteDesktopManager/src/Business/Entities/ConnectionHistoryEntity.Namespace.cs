using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// ConnectionHistoryEntity.UseDaldevelNamespace: whether the history rows' metadata XML carries the maker's
    /// namespace. The macOS start turns it off (its database stores the entities without one).
    /// </summary>
    internal static class ConnectionHistoryEntityNamespace
    {
        private static bool useDaldevelNamespace = true;

        extension(ConnectionHistoryEntity)
        {
            public static bool UseDaldevelNamespace
            {
                get => useDaldevelNamespace;
                set => useDaldevelNamespace = value;
            }
        }
    }
}
