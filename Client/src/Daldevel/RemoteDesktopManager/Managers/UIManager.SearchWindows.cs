namespace Daldevel.RemoteDesktopManager.Managers
{
    using AdvancedSearchWindow = global::Client.Windows.Search.AdvancedSearchWindow;
    using MultiVaultSearchWindow = global::Client.Windows.Search.MultiVaultSearchWindow;
    using QuickSearchWindow = global::Client.Windows.Search.QuickSearchWindow;
    using HandbookSearchWindow = global::Client.Windows.Handbook.HandbookSearchWindow;

    /// <summary>
    /// The GTK search windows that are open, one of each kind, as static extension members of the core
    /// UIManager: the actions reuse them and the windows clear them when they close.
    /// </summary>
    internal static class UIManagerSearchWindows
    {
        private static AdvancedSearchWindow advancedSearchWindow;

        private static MultiVaultSearchWindow multiVaultSearchWindow;

        private static QuickSearchWindow quickSearchWindow;

        private static HandbookSearchWindow frmHandbookSearch;

        extension(UIManager)
        {
            public static AdvancedSearchWindow AdvancedSearchWindow
            {
                get => advancedSearchWindow;
                set => advancedSearchWindow = value;
            }

            public static MultiVaultSearchWindow MultiVaultSearchWindow
            {
                get => multiVaultSearchWindow;
                set => multiVaultSearchWindow = value;
            }

            public static QuickSearchWindow QuickSearchWindow
            {
                get => quickSearchWindow;
                set => quickSearchWindow = value;
            }

            public static HandbookSearchWindow FrmHandbookSearch
            {
                get => frmHandbookSearch;
                set => frmHandbookSearch = value;
            }
        }
    }
}
