namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The GTK UIManager's menu managers (static extension members of the core UIManager), from the
    /// copies-group GTK UIManager.cs: one main menu and one embedded view menu for the application,
    /// made on first use.
    /// </summary>
    internal static class UIManagerMenus
    {
        private static MainMenuManager mainMenuManager;

        private static EmbeddedMenuManager embeddedMenuManager;

        extension(UIManager)
        {
            public static MainMenuManager MainMenuManager => mainMenuManager ??= new MainMenuManager();

            public static EmbeddedMenuManager EmbeddedMenuManager => embeddedMenuManager ??= new EmbeddedMenuManager();
        }
    }
}
