using System;
using System.Collections.Generic;
using System.IO;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
	/// <summary>
	/// The play list service Kernel hands out (Kernel.PlayList): the user's local play lists, kept by name in one
	/// file of the application's folder; a name is matched whatever its case, as the play list editor compares it.
	/// </summary>
	public class PlayListService : IPlayListService
	{
		public string ServiceName => "PlayListService";

		private static string FileName => Path.Combine(FileManager.ApplicationDirectory, "PlayLists" + ExtensionConsts.XML_EXTENSION);

		public void DeletePlayList(string name)
		{
			var playLists = Load();
			playLists.RemoveAll(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
			SerializationManager.SaveObjectToFile(FileName, playLists);
		}

		/// <summary>
		/// The play list editor on a copy of the play list; null when the user cancels.
		/// </summary>
		public ConnectionPlayList EditPlayList(ConnectionPlayList playList) => Kernel.UIService.ShowEditPlayList(playList);

		public ConnectionPlayList[] GetPlayLists() => Load().ToArray();

		/// <summary>
		/// False, and nothing saved, when a play list of that name exists and overwrite is false.
		/// </summary>
		public bool SavePlayList(ConnectionPlayList playList, bool overwrite = true)
		{
			var playLists = Load();
			var index = playLists.FindIndex(p => string.Equals(p.Name, playList.Name, StringComparison.OrdinalIgnoreCase));
			if (index >= 0 && !overwrite)
			{
				return false;
			}

			if (index >= 0)
			{
				playLists[index] = playList;
			}
			else
			{
				playLists.Add(playList);
			}

			SerializationManager.SaveObjectToFile(FileName, playLists);
			return true;
		}

		private static List<ConnectionPlayList> Load() => SerializationManager.LoadObjectFromFile<List<ConnectionPlayList>>(FileName, true);
	}
}
