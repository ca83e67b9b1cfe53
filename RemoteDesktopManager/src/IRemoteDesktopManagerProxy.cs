/*
 * A contract for a proxy that opens and closes connections and refreshes connections and data
 * sources.
 */
namespace Daldevel.RemoteDesktopManager
{
    public interface IRemoteDesktopManagerProxy
    {
        void CloseConnections(string[] parameters);

        void Open(string[] parameters);

        void Open();

        void RefreshConnections();

        void RefreshDataSources();
    }
}
