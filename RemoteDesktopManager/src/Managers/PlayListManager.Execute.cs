using System.Threading;
using System.Threading.Tasks;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Running a play list: its entries are opened in list order, WaitTime milliseconds apart, each in its own open
    /// mode (or as administrator when asked); an entry no longer found is skipped.
    /// </summary>
    internal static class PlayListManagerExecute
    {
        extension(PlayListManager)
        {
            internal static void ExecutePlayList(ConnectionPlayList playList, bool runAsAdmin)
            {
                var items = playList?.List;
                if (items == null || items.Length == 0)
                    return;

                Task.Run(() =>
                {
                    for (int i = 0; i < items.Length; i++)
                    {
                        if (i > 0 && playList.WaitTime > 0)
                            Thread.Sleep(playList.WaitTime);

                        var connection = ConnectionManager.FindConnectionByID(items[i].ConnectionID);
                        if (connection == null)
                            continue;

                        var mode = runAsAdmin ? OpenConnectionMode.RunAsAdmin : items[i].OpenConnectionMode;
                        ThreadManager.Invoke(() => ConnectionManager.OpenConnection(connection, mode));
                    }
                });
            }
        }
    }
}
