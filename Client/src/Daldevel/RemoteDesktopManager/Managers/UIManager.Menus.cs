namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The GTK UIManager's menu managers (static extension members of the core UIManager), from the
    /// copies-group GTK UIManager.cs: one main menu, one entry list menu and one embedded view menu for
    /// the application, made on first use.
    /// </summary>
    internal static class UIManagerMenus
    {
        private static MainMenuManager mainMenuManager;

        private static EmbeddedMenuManager embeddedMenuManager;

        private static SessionMenuManager sessionMenuManager;

        extension(UIManager)
        {
            public static MainMenuManager MainMenuManager => mainMenuManager ??= new MainMenuManager();

            public static EmbeddedMenuManager EmbeddedMenuManager => embeddedMenuManager ??= new EmbeddedMenuManager();

            public static SessionMenuManager SessionMenuManager => sessionMenuManager ??= new SessionMenuManager(SessionMenuMode.SessionList);
        }
    }
}
