namespace Daldevel.RemoteDesktopManager
{
    public enum UserRoamingSettingType
    {
        Favorites,
        FavoritesConnection,
        FavoritesRepositories,
    }
}
