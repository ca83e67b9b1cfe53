/*
 * Returns an array of data strings for a given URL.
 */
namespace Daldevel.RemoteDesktopManager
{
    public interface IHttpBrowserLinker
    {
        string[] GetUrlData(string url);
    }
}
