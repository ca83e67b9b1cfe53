/*
 * Adapts a passthrough execution context to the synchronizer base by forwarding connection
 * creation and pre-sync validation to it, and reports one template ID per connection.
 */
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business.Synchronizers;

public class PassthroughSynchronizer : SynchronizerBase
{
    /// <summary>
    /// This is the same context handed to the base, kept under its passthrough type so the
    /// overrides can forward to it.
    /// </summary>
    private readonly IPassthroughSynchronizerExecutionContext passthroughContext;

    public PassthroughSynchronizer(IPassthroughSynchronizerExecutionContext context, SyncConnectionType syncConnectionType)
        : base(context, syncConnectionType)
    {
        passthroughContext = context;
    }

    public override(Connection[], bool) CreateConnections(Connection syncConnection)
    {
        return passthroughContext.CreateConnections(syncConnection);
    }

    public override bool ValidatePreSyncParameters(Connection connection)
    {
        return passthroughContext.ValidatePreSyncParameters(connection);
    }

    protected override IEnumerable<string> GetConfiguredTemplateIDs(Connection connection)
    {
        // A one-element collection holding the connection's sync template ID.
        return [connection.Sync.TemplateID];
    }
}
