namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// This enum is used to define whether an entry is a favorite as well as the type of favorites.
    /// Local and Shared status of favorites exist because of backward compatibility with the older Local Favorites
    /// </summary>
    public enum FavoriteStatus
    {
        /// <summary>
        /// The connection is not used as a favorite.
        /// </summary>
        None = 0,
        /// <summary>
        /// The connection is a local favorite.
        /// </summary>
        Local = 1,

        /// <summary>
        /// The connection is shared as a favorite.
        /// </summary>
        Shared = 2,

        /// <summary>
        /// The connection is part of both favorites type
        /// </summary>
        Both = 3,
        Off,
        NotDefined,
        No,
        LocalFavorite,
        SharedFavorite,
        MergedFavorite,
    }

    /// <summary>
    /// LocalLegacy is 2 and Local is 3, so these numbers do not follow FavoriteStatus even where
    /// the names match.
    /// </summary>
    public enum FavoriteView
    {
        Default = 0,
        Shared = 1,
        LocalLegacy = 2,
        Local = 3,
        All,
        Favorites,
        QuickConnect,
        MergedBoth,
        Tile,
        Tree,
        List,
        Trayicon,
        Connection,
        Favorite = Favorites,
    }
}
