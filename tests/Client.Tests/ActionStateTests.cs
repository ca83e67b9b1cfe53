using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Tests;

/// <summary>
/// ActionStateManager's states in the started program: a state's command run as its menu item runs it, on the
/// selection given as the code's own VirtualConnectionSource; the entry is then read back from the data source.
/// </summary>
public class ActionStateTests : IClassFixture<StartedProgram>
{
    static Connection Reloaded(Guid id) => StartedProgram.OnMain(() =>
    {
        var engine = EngineCurrencyManager.DataSourceEngine;
        engine.ConnectionCacheID = null;
        engine.InternalConnectionList.Clear();
        Kernel.ConnectionService.RefreshConnections();
        return Kernel.ConnectionService.Connections.Single(c => c.ID == id);
    });

    [Fact]
    public void RemoveStatusClearsADeletedEntrysStatusAndItsPastExpiration()
    {
        const string deleted = "{7B926104-9C7E-4c91-BDAC-DFCCC36B8D70}";
        var connection = new Connection { Name = "Status server", ConnectionType = ConnectionType.RDPConfigured, Status = deleted };
        connection.MetaInformation.Expiration = DateTime.Now.AddDays(-1);
        StartedProgram.OnMain(() => ConnectionManager.AddConnection(ConnectionManager.DataSource, connection));
        Assert.Equal(deleted, Reloaded(connection.ID).Status);

        StartedProgram.OnMain(() => ActionStateManager.RemoveStatusConnectionState.ExecuteCommand(EngineCurrencyManager.DataSourceEngine, new VirtualConnectionSource(connection)));

        var saved = Reloaded(connection.ID);
        Assert.True(string.IsNullOrEmpty(saved.Status));
        Assert.Null(saved.MetaInformation.Expiration);
    }
}
