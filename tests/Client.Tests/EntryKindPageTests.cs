using System.Reflection;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client.Tests;

/// <summary>
/// The entry editor's host, as adding from the menu opens it (with its sidebar): beside the general page it shows the
/// settings page of the entry's kind, where the user types the host, and saves that page into the entry on OK.
/// </summary>
public class EntryKindPageTests : IClassFixture<StartedProgram>
{
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    [Fact]
    public void AnEntryAddedFromTheMenuIsStoredWithTheHostTypedOnItsKindsPage()
    {
        var rdp = new Connection { ConnectionType = ConnectionType.RDPConfigured };
        Assert.True(WhileTheEditorShows(rdp, page => page.ConnectionModel.RDPHost = "web1"));
        var ssh = new Connection { ConnectionType = ConnectionType.SSHShell };
        Assert.True(WhileTheEditorShows(ssh, page => page.ConnectionModel.Terminal.Host = "build1"));

        var stored = Reloaded();
        Assert.Equal("web1", Assert.Single(stored, c => c.ID == rdp.ID).Url);
        Assert.Equal("build1", Assert.Single(stored, c => c.ID == ssh.ID).Terminal.Host);
    }

    /// <summary>Adds the entry; when its editor is key, the user names it, types on its kind's page and presses OK.</summary>
    static bool WhileTheEditorShows(Connection connection, Action<BaseSettingsViewController> type)
    {
        var shown = false;
        var observer = NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.DidBecomeKeyNotification, notification =>
        {
            if ((notification.Object as NSWindow)?.WindowController is DialogWindowController { ContentController: ConnectionHostViewController host } dialog && host.Connection.ID == connection.ID)
            {
                shown = true;
                ((BaseConnectionViewController)typeof(ConnectionHostViewController).GetField("editor", Private)!.GetValue(host)!).ConnectionModel.Name = "Typed " + connection.ConnectionType;
                type((BaseSettingsViewController)typeof(ConnectionHostViewController).GetField("settings", Private)!.GetValue(host)!);
                typeof(DialogWindowController).GetMethod("butDefaultOK_Click", Private)!.Invoke(dialog, new object[] { null });
            }
        });
        try
        {
            var added = ActionManager.AddConnection(connection, true);
            Assert.True(shown);
            return added;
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
