using System.Reflection;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Tests;

/// <summary>
/// The custom Hub permissions dialog's temporary access approver box, the data source VPN tab's toggle, the favorite
/// menu item's tracking rectangle and the iTerm view's shortcuts with Caps Lock on, each on plain input.
/// </summary>
public class HubPermissionsVpnTabMenuItemAndITermFaultTests : IClassFixture<StartedProgram>
{
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    [Fact]
    public void TickingTheTemporaryAccessApproverBoxGrantsIt()
    {
        var permission = new HubEntryPermission();
        StartedProgram.OnMain(() =>
        {
            var dialog = new GrantCustomHubPermissionsViewController(EngineCurrencyManager.DataSourceEngine, permission);
            // The dialog window's nib puts the page's view in it (the page's LoadView titles the window's buttons).
            _ = DialogHelper.GetDialogWindowForViewController(dialog).Window;
            // The box's value binding puts the tick in approveCheckout before its action runs.
            dialog.SetValueForKey(Foundation.NSNumber.FromBoolean(true), new Foundation.NSString("approveCheckout"));
            var box = (Daldevel.UIGrid.UICheckBoxCell)typeof(GrantCustomHubPermissionsViewController).GetField("chkApproveCheckout", Private)!.GetValue(dialog)!;
            box.NativeButton.PerformClick();
        });

        Assert.True(permission.TemporaryAccessApprover);
    }

    [Fact]
    public void ConnectingTheVpnOfAnotherDataSourceMarksThatDataSource()
    {
        var edited = new SQLiteConnectionDataSource { ID = Guid.NewGuid(), BeforeConnectDataSourceVPNType = DataSourceVPNType.Default };
        var tab = new DataSourceVPNInfoTabViewController(edited);

        StartedProgram.OnMain(() => typeof(DataSourceVPNInfoTabViewController).GetMethod("ToggleVPN", Private)!.Invoke(tab, new object[] { null }));

        var vpnManager = typeof(ConnectionManager).Assembly.GetType("Daldevel.RemoteDesktopManager.Managers.VPNManager")!;
        var marked = (List<Guid>)vpnManager.GetProperty("VpnOpenedOnFirstConnectDataSourceIDs", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
        Assert.Contains(edited.ID, marked);
    }

    [Fact]
    public void AFavoriteMenuItemKeepsOneTrackingRectangleWhenItsAreasAreUpdatedAgain()
    {
        var item = new FavoriteMenuItemView(ObjCRuntime.NativeHandle.Zero) { Frame = new CoreGraphics.CGRect(0, 0, 200, 22) };

        item.UpdateTrackingAreas();
        item.UpdateTrackingAreas();

        Assert.Single(item.TrackingAreas());
    }

    [Fact]
    public void AnITermShortcutRunsWithCapsLockOn()
    {
        var connection = new Connection { ConnectionType = ConnectionType.ITerm, Name = "Caps Lock iTerm", OpenEmbedded = true };
        ConnectionManager.AddConnection(ConnectionManager.DataSource, connection);
        EmbeddediTermViewController view;
        try
        {
            var descriptor = Kernel.ConnectionTypeService.FindConnector(connection.ConnectionType, connection.ConnectionSubType);
            var result = Assert.IsType<EmbeddedConnectionResult>(descriptor.CreateConnector(connection, OpenConnectionMode.Default).Connect(connection, OpenConnectionMode.Default, null));
            view = Assert.IsType<EmbeddediTermViewController>(Assert.IsAssignableFrom<IFormConnectionContainer>(result.EmbeddedContainer).EmbeddedView);
        }
        finally
        {
            ConnectionManager.DeleteConnection(ConnectionManager.DataSource, connection, ConnectionDataSourceDestination.Default);
        }

        try
        {
            var shortcut = view.ContextualActions.First(a => !string.IsNullOrEmpty(a.KeyEquivalent));
            var keyDown = new NSEvent();
            typeof(NSEvent).GetProperty(nameof(NSEvent.ModifierFlags))!.SetValue(keyDown, shortcut.KeyEquivalentModifierMask | NSEventModifierMask.AlphaShiftKeyMask);
            typeof(NSEvent).GetProperty(nameof(NSEvent.CharactersIgnoringModifiers))!.SetValue(keyDown, shortcut.KeyEquivalent);

            var handled = StartedProgram.OnMain(() => (bool)typeof(EmbeddediTermViewController).GetMethod("OnDidPerformKeyEquivalent", Private)!.Invoke(view, new object[] { keyDown })!);

            Assert.True(handled);
        }
        finally
        {
            view.Close();
        }
    }
}
