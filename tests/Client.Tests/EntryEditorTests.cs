using System.Reflection;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client.Tests;

/// <summary>
/// Adding and editing an entry through the entry editor, in the started program, through the actions the menu items
/// call. The stand-in's modal dialogs return at once, so the test acts as the user while the editor's dialog is key:
/// it types into the editor's model (what its fields are bound to) and presses the dialog's buttons.
/// </summary>
public class EntryEditorTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void AddThroughTheEditorStoresWhatWasTypedForEachKind()
    {
        foreach (var (kind, editorType) in new[] { (ConnectionType.RDPConfigured, typeof(ConnectionViewController)), (ConnectionType.Group, typeof(ConnectionGroupViewController)) })
        {
            var connection = new Connection { ConnectionType = kind };
            var added = WhileTheEditorShows(connection, (dialog, editor) =>
            {
                Assert.IsType(editorType, editor);
                editor.ConnectionModel.Name = "Servers";
                Press(dialog, "butDefaultOK_Click");
            }, () => ActionManager.AddConnection(connection, true));

            Assert.True(added);
            var stored = Assert.Single(Reloaded(), c => c.ID == connection.ID);
            Assert.Equal(("Servers", kind), (stored.Name, stored.ConnectionType));
        }
    }

    [Fact]
    public void AnEntryWithAnEmptyNameGetsTheEditorsRefusal()
    {
        var connection = new Connection { ConnectionType = ConnectionType.RDPConfigured };
        var added = WhileTheEditorShows(connection, (dialog, editor) =>
        {
            Assert.False(dialog.ContentController.OnBeforeOKClick());
            Press(dialog, "butDefaultCancel_Click");
        }, () => ActionManager.AddConnection(connection, true));

        Assert.False(added);
        Assert.DoesNotContain(Reloaded(), c => c.ID == connection.ID);
    }

    [Fact]
    public void EditThroughTheEditorSavesTheChange()
    {
        var connection = new Connection { Name = "Old name", ConnectionType = ConnectionType.RDPConfigured };
        ConnectionManager.AddConnection(ConnectionManager.DataSource, connection);
        var edited = WhileTheEditorShows(connection, (dialog, editor) =>
        {
            Assert.Equal("Old name", editor.ConnectionModel.Name);
            editor.ConnectionModel.Name = "New name";
            Press(dialog, "butDefaultOK_Click");
        }, () => ActionManager.EditConnection(connection));

        Assert.True(edited);
        Assert.Equal("New name", Assert.Single(Reloaded(), c => c.ID == connection.ID).Name);
    }

    [Fact]
    public void ASessionToolWithoutImageWhoseKindHasNoDefaultImageOpensInTheEditor()
    {
        var connection = new Connection { Name = "Tool", ConnectionType = ConnectionType.Tool };
        connection.Tools.ConnectionType = SessionToolConnectionType.ShellScript;
        connection.Tools.ConnectionSubType = "NoSuchKind";
        ConnectionManager.AddConnection(ConnectionManager.DataSource, connection);
        var edited = WhileTheEditorShows(connection, (dialog, editor) =>
        {
            Assert.IsType<ConnectionSessionToolViewController>(editor);
            Press(dialog, "butDefaultCancel_Click");
        }, () => ActionManager.EditConnection(connection));

        Assert.False(edited);
    }

    [Fact]
    public void TheRemoteDesktopSettingsEditorSavesItsFieldsIntoTheEntry()
    {
        var edited = new Connection { ConnectionType = ConnectionType.RDPConfigured, Url = "old" };
        var editor = ViewControllerFactories.SettingsView.CreateController(new RDPConnectionTypeDescriptor());
        Assert.IsType<RemoteDesktopConnectionSettingsViewController>(editor);
        editor.ConnectionModel = new Client.Scaffolds.ConnectionModel(edited);
        editor.LoadConnectionInControls(edited);

        editor.ConnectionModel.RDPHost = "server";
        editor.ConnectionModel.RDPPort = 3390;
        editor.ConnectionModel.RDPConnection.RDPTypeValue = editor.ConnectionModel.RDPConnection.AvailableRDPTypes.ToManagedArray<Client.Scaffolds.EnumValueModel>().Single(c => c.Value == (int)RDPType.HyperV);
        editor.ConnectionModel.RDPConnection.HyperVInstanceID = "vm1";
        var entry = new Connection { ConnectionType = ConnectionType.RDPConfigured };
        Assert.True(editor.SaveConnectionFromControls(entry, entry.ConnectionType, entry.ConnectionSubType));

        Assert.Equal(("server:3390", RDPType.HyperV, "vm1"), (entry.Url, entry.RDP.RDPType, entry.RDP.HyperVInstanceID));
    }

    /// <summary>Runs action; when the entry's editor dialog becomes key, user acts on it.</summary>
    static bool WhileTheEditorShows(Connection connection, Action<DialogWindowController, BaseConnectionViewController> user, Func<bool> action)
    {
        var shown = false;
        var observer = NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.DidBecomeKeyNotification, notification =>
        {
            if ((notification.Object as NSWindow)?.WindowController is DialogWindowController { ContentController: ConnectionHostViewController host } dialog && host.Connection.ID == connection.ID)
            {
                shown = true;
                user(dialog, (BaseConnectionViewController)typeof(ConnectionHostViewController).GetField("editor", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(host));
            }
        });
        try
        {
            var result = action();
            Assert.True(shown);
            return result;
        }
        finally
        {
            NSNotificationCenter.DefaultCenter.RemoveObserver(observer);
        }
    }

    static void Press(DialogWindowController dialog, string button) =>
        typeof(DialogWindowController).GetMethod(button, BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(dialog, new object[] { null });

    /// <summary>The entries as the data source holds them, read again from it.</summary>
    static Connection[] Reloaded()
    {
        var engine = EngineCurrencyManager.DataSourceEngine;
        engine.ConnectionCacheID = null;
        engine.InternalConnectionList.Clear();
        Assert.True(Kernel.ConnectionService.RefreshConnections());
        return Kernel.ConnectionService.Connections.ToArray();
    }
}
