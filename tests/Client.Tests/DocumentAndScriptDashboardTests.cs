using System.Reflection;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client.Tests;

/// <summary>
/// The document entry's editor (added and edited through the actions the menu items call, acting on the editor while its
/// dialog is key) and the script dashboard entry's view (opened behind the registration check, as OpenEntryTests open
/// entries), in the started program.
/// </summary>
public class DocumentAndScriptDashboardTests : IClassFixture<StartedProgram>
{
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    [Fact]
    public void ADocumentEntryIsAddedAndEditedThroughItsEditor()
    {
        var file = Path.GetTempFileName();
        File.WriteAllText(file, "notes");
        var connection = new Connection { ConnectionType = ConnectionType.Document };
        Assert.True(WhileTheEditorShows(connection, editor =>
        {
            var document = Assert.IsType<ConnectionDocumentViewController>(editor);
            document.ConnectionModel.Name = "Notes";
            document.ConnectionModel.Document.Filename = file;
        }, () => ActionManager.AddConnection(connection, true)));
        var stored = Assert.Single(Reloaded(), c => c.ID == connection.ID);
        Assert.Equal(("Notes", file, 5L), (stored.Name, stored.Document.Filename, stored.Document.Size));

        Assert.True(WhileTheEditorShows(stored, editor => editor.ConnectionModel.Name = "Renamed notes", () => ActionManager.EditConnection(stored)));
        Assert.Equal("Renamed notes", Assert.Single(Reloaded(), c => c.ID == connection.ID).Name);
    }

    [Fact]
    public void AScriptDashboardEntryOpensItsViewInATab()
    {
        var script = new Connection { Name = "Clean up", ConnectionType = ConnectionType.SessionScript };
        var connection = new Connection { Name = "Scripts", ConnectionType = ConnectionType.ScriptDashboard, OpenEmbedded = true };
        connection.ScriptDashboard.IncludeSharedVaultEntries = true;
        connection.ScriptDashboard.SharedScriptsMode = ScriptDashboardScriptsMode.AllEntries;
        ConnectionManager.AddConnection(ConnectionManager.DataSource, script);
        ConnectionManager.AddConnection(ConnectionManager.DataSource, connection);
        try
        {
            Assert.True(RegistrationManager.IsLimitedMode());
            var result = StartedProgram.OnMain(() => Kernel.ConnectionTypeService.FindConnector(connection.ConnectionType, connection.ConnectionSubType)
                .CreateConnector(connection, OpenConnectionMode.Default).Connect(connection, OpenConnectionMode.Default, null));
            var container = Assert.IsAssignableFrom<IFormConnectionContainer>(Assert.IsType<EmbeddedConnectionResult>(result).EmbeddedContainer);
            var view = Assert.IsType<EmbeddedScriptDashboardViewController>(container.EmbeddedView);
            // The view lists the data source's script and selects it: it may be run.
            Assert.True(StartedProgram.OnMain(() => ((NSNumber)view.ValueForKey(new NSString("canExecute"))).BoolValue));
            StartedProgram.OnMain(() => view.Close());
        }
        finally
        {
            ConnectionManager.DeleteConnection(ConnectionManager.DataSource, connection, ConnectionDataSourceDestination.Default);
            ConnectionManager.DeleteConnection(ConnectionManager.DataSource, script, ConnectionDataSourceDestination.Default);
        }
    }

    /// <summary>Runs action; when the entry's editor dialog becomes key, the user types into the editor and presses OK.</summary>
    static bool WhileTheEditorShows(Connection connection, Action<BaseConnectionViewController> user, Func<bool> action)
    {
        var shown = false;
        var observer = NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.DidBecomeKeyNotification, notification =>
        {
            if ((notification.Object as NSWindow)?.WindowController is DialogWindowController { ContentController: ConnectionHostViewController host } dialog && host.Connection.ID == connection.ID)
            {
                shown = true;
                user((BaseConnectionViewController)typeof(ConnectionHostViewController).GetField("editor", Private)!.GetValue(host));
                typeof(DialogWindowController).GetMethod("butDefaultOK_Click", Private)!.Invoke(dialog, new object[] { null });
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
