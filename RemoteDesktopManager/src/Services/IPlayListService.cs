/*
 * Lists, edits, saves and deletes playlists. Deletion goes by name, and saving overwrites by
 * default.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
	public interface IPlayListService : IService
	{
		void DeletePlayList(string name);

		ConnectionPlayList EditPlayList(ConnectionPlayList playList);

		ConnectionPlayList[] GetPlayLists();

		bool SavePlayList(ConnectionPlayList playList, bool overwrite = true);
	}
}
