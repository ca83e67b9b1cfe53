using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Tests;

/// <summary>The multi-vault search's criteria, as its search field makes them for a stored search.</summary>
public class MultiVaultSearchItemTests : IClassFixture<StartedProgram>
{
    /// <summary>A stored session-type criterion that is not the first type listed: saving it again keeps the stored type.</summary>
    [Fact]
    public void TheSessionTypeCriterionKeepsTheLoadedType()
    {
        var saved = StartedProgram.OnMain(() =>
        {
            var types = new[] { ConnectionType.RDPConfigured, ConnectionType.SSHShell };
            var item = new MultiVaultSearchItemComboEnumViewController(types, types[0], null);
            item.LoadData(new MultiVaultSearchItemData { Value = ConnectionType.SSHShell.ToString() });
            return item.SaveDataFromControls().Value;
        });

        Assert.Equal(ConnectionType.SSHShell, (ConnectionType)Enum.Parse(typeof(ConnectionType), saved));
    }
}
