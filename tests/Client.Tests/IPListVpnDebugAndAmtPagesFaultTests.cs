using System.Reflection;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client.Tests;

/// <summary>
/// The IP list page's delete under a filter, the custom PowerShell VPN page with a link to a deleted entry,
/// the debug window's stress test duration, and the Intel AMT general tab's VNC type in the undocked display mode.
/// </summary>
public class IPListVpnDebugAndAmtPagesFaultTests : IClassFixture<StartedProgram>
{
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

    [Fact]
    public void TheIPListDeletesEverySelectedRecordAndKeepsTheRecordsTheFilterHides()
    {
        var entry = new Connection { ConnectionType = ConnectionType.DataEntry, Name = "Lab addresses" };
        entry.DataEntry.IPList = new[] { "web1", "web2", "db1" }.Select(name => new DataEntryIPListItem { Name = name, Host = name + ".example" }).ToArray();
        var dataSource = ConnectionManager.DataSource;
        StartedProgram.OnMain(() => ConnectionManager.AddConnection(dataSource, entry));
        try
        {
            StartedProgram.OnMain(() =>
            {
                var page = new IPListViewController(EngineCurrencyManager.CurrentUIEngine);
                _ = page.View;
                page.LoadConnectionInControls(new ConnectionModel(entry));
                typeof(IPListViewController).GetField("filter", Members)!.SetValue(page, "web");
                page.RefreshIPList();
                var list = (AppKit.NSArrayController)typeof(IPListViewController).GetProperty("acIPList", Members)!.GetValue(page)!;
                list.SetSelectedObjects(list.ArrangedObjects());
                typeof(IPListViewController).GetMethod("DeleteIP", Members)!.Invoke(page, new object[] { null, EventArgs.Empty });
            });

            Assert.Equal(new[] { "db1" }, entry.DataEntry.IPList.Select(item => item.Name));
        }
        finally
        {
            StartedProgram.OnMain(() => ConnectionManager.DeleteConnection(dataSource, entry, ConnectionDataSourceDestination.Default));
        }
    }

    [Fact]
    public void TheCustomPowerShellVpnPageRefusesALinkToADeletedEntryInsteadOfThrowing()
    {
        var entry = new Connection { ConnectionType = ConnectionType.VPN };
        entry.VPN.CustomPowerShellVPNConnectLinkID = Guid.NewGuid().ToString();
        var page = Assert.IsType<CustomPowerShellVPNSettingsViewController>(StartedProgram.OnMain(() =>
        {
            var created = ViewControllerFactories.SettingsView.CreateController(new CustomPowerShellVPNTypeDescriptor());
            created.ConnectionModel = new ConnectionModel(entry);
            created.LoadConnectionInControls(entry);
            _ = created.ValueForKey(new NSString("powerShellScripts"));
            created.SetValueForKey(NSNumber.FromBoolean(true), new NSString("isPowerShellDisconnectModeSelected"));
            return created;
        }));

        Assert.False(StartedProgram.OnMain(page.OnBeforeOKClick));
    }

    [Fact]
    public void TheStressTestDurationKeepsItsFractionOfASecond()
    {
        var stressTest = typeof(DebugWindowController).GetNestedType("StressTest", Members)!;
        var test = Activator.CreateInstance(stressTest, true)!;
        stressTest.GetProperty("Duration")!.SetValue(test, 1.5);

        Assert.Equal(1500, stressTest.GetProperty("CalculatedDuration")!.GetValue(test));
    }

    [Fact]
    public void TheAmtGeneralTabShowsTheVncTypePickedInTheUndockedDisplayMode()
    {
        var entry = new Connection { ConnectionType = ConnectionType.IntelAMT, DisplayMode = ConnectionDisplayMode.Undocked };
        var (picked, shown) = StartedProgram.OnMain(() =>
        {
            var tab = new IntelAMTGeneralTabViewController(new IntelAMTConnectionTypeDescriptor()) { ConnectionModel = new ConnectionModel(entry) };
            _ = tab.View;
            var types = ((NSArray)tab.ValueForKey(new NSString("availableVNCTypes"))).ToManagedArray<EnumValueModel>();
            var type = types.First(t => t.Value != (int)entry.Intel.VNCEmbeddedType);
            tab.SetValueForKey(type, new NSString("vncType"));
            return (type.Value, (tab.ValueForKey(new NSString("vncType")) as EnumValueModel)?.Value);
        });

        Assert.Equal(picked, shown);
    }
}
