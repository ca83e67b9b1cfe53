using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client.Tests;

/// <summary>
/// Entry editor panels that crash on a credential mode the vault no longer offers, notify a key their
/// bindings don't observe, or let a port through that no TCP port can be.
/// </summary>
public class EntryEditorPanelsFaultTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void TheVpnPanelOpensAnEntryWhoseEmbeddedVpnCredentialTheVaultNoLongerAllows()
    {
        var settings = ConnectionManager.DataSourceSettings;
        var before = settings.AllowEmbeddedCredentialSourceMode;
        settings.AllowEmbeddedCredentialSourceMode = false;
        try
        {
            var entry = new Connection { ConnectionType = ConnectionType.RDPConfigured };
            entry.VPN.VPNCredentialConnectionID = "Embedded";
            var panel = StartedProgram.OnMain(() =>
            {
                var created = new ConnectionVPNViewController { ConnectionModel = new ConnectionModel(entry) };
                _ = created.View;
                return created;
            });

            Assert.Null(panel.ConnectionModel.VPN.CredentialSourceModeValue);
        }
        finally
        {
            settings.AllowEmbeddedCredentialSourceMode = before;
        }
    }

    [Fact]
    public void TheUserInterfacePageNotifiesTheSortPriorityItsBindingsObserve()
    {
        var entry = new Connection { ConnectionType = ConnectionType.RDPConfigured };
        var page = StartedProgram.OnMain(() => new ConnectionUserInterfaceViewController(ConnectionEditMode.Default) { ConnectionModel = new ConnectionModel(entry) });
        var heard = new Heard();
        page.AddObserver(heard, "sortPriority", NSKeyValueObservingOptions.New, IntPtr.Zero);

        StartedProgram.OnMain(() => page.SortPriority = NSNumber.FromInt32(3));

        Assert.Equal((1, 3), (heard.Count, entry.SortPriority));
    }

    [Fact]
    public void TheVpnPingPortStopsAtTheLastTcpPort()
    {
        var page = StartedProgram.OnMain(() => new ConnectionVPNAdvancedSettingsViewController());

        Assert.Equal(65535, ((NSNumber)page.ValueForKey(new NSString("portMax"))).Int32Value);
    }

    sealed class Heard : NSObject
    {
        public int Count;

        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context) => Count++;
    }
}
