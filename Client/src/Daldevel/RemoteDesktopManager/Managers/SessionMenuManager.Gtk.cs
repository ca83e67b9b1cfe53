namespace Daldevel.RemoteDesktopManager.Managers
{
    using global::Client.Menus;

    /// <summary>
    /// The GTK entry lists' side of SessionMenuManager: UIManager.SessionMenuManager is the entry
    /// list's context-menu manager (the macOS one, GlobalManager.ContextMenuManager), and the GTK
    /// views pop up the GTK entry menu, SessionMenu, bound to the list they were clicked in, as
    /// EmbeddedMenuManagerGtk is for EmbeddedMenuManager.
    /// </summary>
    internal static class SessionMenuManagerGtk
    {
        private static SessionMenu sessionMenu;

        extension(UIManager)
        {
            public static SessionMenuManager SessionMenuManager => GlobalManager.ContextMenuManager;
        }

        extension(SessionMenuManager manager)
        {
            /// <summary>
            /// One shared menu: the first call builds it on the source (the main tree when none is
            /// given); later calls rebind it to the source and refresh its items.
            /// </summary>
            public SessionMenu GetSessionMenu(ConnectionEngine engine, IConnectionSource source = null)
            {
                EngineCurrencyManager.AssertNotNull(ref engine);

                source ??= Kernel.UIService.FrmMain?.TreeSource;

                if (sessionMenu == null)
                {
                    sessionMenu = new SessionMenu(source);
                    return sessionMenu;
                }

                sessionMenu.SetSource(source);
                sessionMenu.RefreshAll();
                return sessionMenu;
            }
        }
    }
}
