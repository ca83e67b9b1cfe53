using Client.Menus;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public partial class SessionMenuManager : BaseMenuManager
    {
        /// <summary>
        /// Static, so every SessionMenuManager instance shares this one menu.
        /// </summary>
        static FavoriteCustomFolderMenu favoriteCustomFolderMenu;

        IConnectionSource source;

        string dynamicSessionToolStamp;
    }
}
