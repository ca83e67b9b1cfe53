using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Static facade over the local playlists: the play list service, and the option naming the
    /// default playlist.
    /// </summary>
    internal static class PlayListManager
    {
        internal static ConnectionPlayList ClonePlayList(ConnectionPlayList playList) => (ConnectionPlayList)playList?.Clone();

        internal static void DeletePlayList(string name) => PlayList.DeletePlayList(name);

        internal static ConnectionPlayList EditPlayList(ConnectionPlayList playList) => PlayList.EditPlayList(playList);

        internal static ConnectionPlayList[] GetPlayLists() => PlayList.GetPlayLists();

        internal static bool SavePlayList(ConnectionPlayList playList, bool overwrite = true) => PlayList.SavePlayList(playList, overwrite);

        internal static void SetPlayListToDefault(string name)
        {
            OptionManager.Options.DefaultPlayList = name;
            OptionManager.SaveOptions();
        }
    }
}
