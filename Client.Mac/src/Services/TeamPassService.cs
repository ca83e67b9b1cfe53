using System.Linq;
using Daldevel.RemoteDesktopManager.Services;
using TeamPassManagement;

// In the macOS namespace, not in Services, beside the other Kernel services of this program (its Kernel property
// has the same name).
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// A TeamPass server's items, through its API (TeamPassHelper, which the entry pickers also set up).
    /// </summary>
    public class TeamPassService : ITeamPassService
    {
        public string ServiceName => "TeamPassService";

        /// <summary>
        /// The item's rows as the server answers them: each row's login, then its password (none when the server
        /// can't be reached or holds no such item).
        /// </summary>
        public string[,] GetItem(string host, string apikey, string id)
        {
            TeamPassHelper.Uri = host;
            TeamPassHelper.ApiKey = apikey;
            // Off the calling thread, whose synchronization context (the UI loop) waits here.
            var items = System.Threading.Tasks.Task.Run(() => TeamPassHelper.GetItemInformation(id)).GetAwaiter().GetResult().ToArray();
            var rows = new string[items.Length, 2];
            for (var i = 0; i < items.Length; i++)
            {
                rows[i, 0] = items[i].Login;
                rows[i, 1] = items[i].Password;
            }

            return rows;
        }
    }
}
