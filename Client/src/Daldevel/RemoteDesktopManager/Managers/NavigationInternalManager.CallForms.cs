using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The GTK NavigationInternalManager's call forms as the platform-free NavigationInternalService
    /// writes them (the macOS manager's form, without the engine).
    /// </summary>
    internal static class NavigationInternalManagerCallForms
    {
        extension(NavigationInternalManager)
        {
            /// <summary>The open link of an entry of the current UI engine.</summary>
            public static string GenerateOpenConnectionUri(Connection connection)
            {
                return NavigationInternalManager.GenerateOpenConnectionUri(EngineCurrencyManager.CurrentUIEngine, connection);
            }
        }
    }
}
