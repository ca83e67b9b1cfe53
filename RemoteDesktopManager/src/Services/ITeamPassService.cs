/*
 * Fetches one item by id from a host with an API key, returned as a two-dimensional string array.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ITeamPassService : IService
    {
        string[,] GetItem(string host, string apikey, string id);
    }
}
