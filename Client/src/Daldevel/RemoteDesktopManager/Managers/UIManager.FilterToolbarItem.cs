namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The main window's search toolbar item (static extension of the core UIManager), which the trees' find
    /// command focuses; while none is registered the command does nothing.
    /// </summary>
    internal static class UIManagerFilterToolbarItem
    {
        private static ConnectionFilterToolbarItem filterToolbarItem;

        extension(UIManager)
        {
            public static ConnectionFilterToolbarItem FilterToolbarItem
            {
                get => filterToolbarItem;
                set => filterToolbarItem = value;
            }
        }
    }
}
