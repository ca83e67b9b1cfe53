using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// A source of entries from several data sources: each entry comes with the engine it belongs
    /// to, which actions then use instead of the current one.
    /// </summary>
    public interface IConnectionSourceEx
    {
        (ConnectionEngine Engine, Connection Connection) CurrentConnectionEx { get; }

        ConnectionCollection CurrentConnectionsEx { get; }
    }
}
