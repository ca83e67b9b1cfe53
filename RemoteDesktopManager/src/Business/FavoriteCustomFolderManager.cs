using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The favorites' folders.
    /// </summary>
    public class FavoriteCustomFolderManager : CustomFolderManager
    {
        public override ICustomConnectionFolder[] Folders => FavoriteManager.Folders;

        public static void AddFolder(string currentGroup, string name) => FavoriteManager.AddFolder(currentGroup, name);

        public override void AddInRoot(Connection connection) => FavoriteManager.AddInRoot(connection);

        public static bool DeleteFolder(string name) => FavoriteManager.DeleteFolder(name);
    }
}
