namespace Daldevel.RemoteDesktopManager.Business.Synchronizers
{
    /// <summary>
    /// Host services of a synchronizer whose entries the host builds itself.
    /// </summary>
    public interface IPassthroughSynchronizerExecutionContext : ISynchronizerExecutionContext
    {
        /// <summary>The entries built for the synchronizer, and whether none was produced.</summary>
        (Connection[] connections, bool isEmpty) CreateConnections(Connection syncConnection);

        bool ValidatePreSyncParameters(Connection syncConnection);
    }
}
