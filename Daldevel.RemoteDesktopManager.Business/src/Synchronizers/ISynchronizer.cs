namespace Daldevel.RemoteDesktopManager.Business.Synchronizers;

/// <summary>
/// A source that builds the entries of a synchronizer entry; SynchronizerBase is the common implementation.
/// </summary>
public interface ISynchronizer
{
	(Connection[], bool) CreateConnections(Connection syncConnection);
}
