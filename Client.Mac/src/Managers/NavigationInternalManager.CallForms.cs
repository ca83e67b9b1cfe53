using System;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// NavigationInternalManager.Navigate as the engine-aware views call it, engine first or last.
    /// The built manager acts on the main window's data source and entries, so the engine is not
    /// handed on.
    /// </summary>
    internal static class NavigationInternalManagerCallForms
    {
        extension(NavigationInternalManager)
        {
            public static void Navigate(ConnectionEngine engine, Uri uri) => NavigationInternalManager.Navigate(uri);

            public static void Navigate(Uri uri, ConnectionEngine engine) => NavigationInternalManager.Navigate(uri);
        }
    }
}
