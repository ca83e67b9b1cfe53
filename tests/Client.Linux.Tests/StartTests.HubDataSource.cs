using System.Diagnostics;
using Client.Views.Controls;
using Client.Views.DataSources;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

/// <summary>
/// A Hub data source added through File > Data Sources and made current, against stubs/HubServer on 127.0.0.1 (the
/// Hub and its sign-in service, at the sign-in address a run sets: StartTests.HubServer.cs): the device sign-in opens
/// the sign-in address in the browser (here a stand-in xdg-open on PATH that keeps the address) and the user signs in
/// there; the data source then lists its default vault's entries, and an entry added there reads back after switching
/// to the local data source and back.
/// </summary>
public partial class StartTests
{
    [Fact]
    public void AHubDataSourceSignsInAndKeepsAnEntryAddedToItsVault()
    {
        Start();
        var local = ConnectionManager.DataSource;
        var server = StartHubServer("hubuser@example.test");
        var url = server.Urls.First();
        var opened = StandInBrowser();

        Later(() => UIManager.MainMenuManager.MnuDataSources.Execute(null, EventArgs.Empty));
        var manager = NextDialog<DataSourceOptionsWindow>();
        Later(() => Field<Gtk.Button>(manager, "butAdd").Click());
        var add = NextDialog<AddDataSourceWindow>();
        gtk.Run(() =>
        {
            var types = Field<Gtk.FlowBox>(add, "fbDataSources");
            types.SelectChild(types.Children.OfType<DataSourceEntry>().First(e => e.DataSource is HubConnectionDataSource { IsHubPersonal: false }));
            Field<Gtk.Button>(add, "butOk").Click();
        });
        var editor = NextDialog<DataSourceWindow>();
        gtk.Run(() =>
        {
            var view = Descendants(editor).OfType<HubConnectionView>().Single();
            Field<Gtk.Entry>(view, "txtName").Text = "Signed-in hub";
            Field<Gtk.Entry>(view, "txtUsername").Text = "hubuser@example.test";
            Field<Gtk.Entry>(view, "txtHost").Text = url;
            Named(editor, "lblSave").Click();
        });
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => !editor.Visible && manager.CurrentDataSource is HubConnectionDataSource), TimeSpan.FromSeconds(10)));
        var hubId = gtk.Run(() => manager.CurrentDataSourceId);
        Later(() => Named(manager, "butOk").Click());

        // The user signs in at the address the program opened.
        SignInAtBrowser(opened, "hubuser@example.test");
        Loaded(() => ConnectionManager.DataSource is HubConnectionDataSource { IsLogged: true } && ConnectionManager.DataSource.Engine.Connections.Length > 0);
        Assert.Equal("Default", gtk.Run(() => ConnectionManager.DataSource.Engine.Context.Repositories.Single(r => r.IDString == ConnectionManager.DataSource.RepositoryID).Name));

        // An entry added to the vault, through the add action's steps and the entry editor.
        var entry = new Connection { ConnectionType = ConnectionType.SSHShell };
        Later(() =>
        {
            entry.RepositoryID = EngineCurrencyManager.CurrentUIEngine.RepositoryID;
            ActionManager.PrepareAddConnection(window, entry);
            ActionManager.AddConnection(entry, true, true, false);
        });
        var entryEditor = NextDialog<Client.Windows.ConnectionSettings.BaseConnectionSettingsWindow>();
        gtk.Run(() =>
        {
            Field<Gtk.Entry>(Descendants(entryEditor).OfType<Client.Views.Connections.ConnectionSettings.ConnectionGeneralSettingsView>().Single(), "bpd").Text = "Hub server";
            Field<Gtk.Entry>(Descendants(entryEditor).OfType<Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings.SshShellConnectionSettingsGeneralView>().Single(), "txtHost").Text = "10.0.0.5";
            Field<Gtk.Button>(entryEditor, "butSave").Click();
        });
        Loaded(() => ConnectionManager.DataSource.Engine.Connections.Any(c => c.ID == entry.ID));

        // Away to the local data source and back: the hub lists the entry again.
        SwitchTo(local.IDString);
        SwitchTo(hubId);
        var saved = gtk.Run(() => ConnectionManager.DataSource.Engine.Connections.Single(c => c.ID == entry.ID));
        Assert.Equal(("Hub server", "10.0.0.5"), (saved.Name, saved.Terminal.Host));
        SwitchTo(local.IDString);
    }

    /// <summary>The data source chosen in File > Data Sources becomes current.</summary>
    void SwitchTo(string id)
    {
        Later(() => UIManager.MainMenuManager.MnuDataSources.Execute(null, EventArgs.Empty));
        var manager = NextDialog<DataSourceOptionsWindow>();
        gtk.Run(() =>
        {
            manager.CurrentDataSourceId = id;
            Named(manager, "butOk").Click();
        });
        Loaded(() => ConnectionManager.DataSource.IDString == id && ConnectionManager.DataSource.Engine.Connections.Length > 0);
    }

    /// <summary>
    /// Waits for a load, closing the licence check's warnings and the licence window it opens for the hub's administrator
    /// (the free edition's trial is over), as a user would, until the program has stayed idle for a second (its data
    /// source ready, its engine not loading): a server or hub data source's first load, which opens on a vault the data
    /// source doesn't have, ends by selecting its first vault 100 ms later (ConnectionManager.LoadConnectionsFromDataSource),
    /// and that vault's load checks the licence again; an entry added while a load runs is dropped.
    /// </summary>
    void Loaded(Func<bool> done)
    {
        var idle = Stopwatch.StartNew();
        Assert.True(SpinWait.SpinUntil(() =>
        {
            if (!gtk.Run(() =>
            {
                var open = Gtk.Window.ListToplevels().Where(w => w.Visible && w is Client.Windows.Messages.ActionsMessageDialog or Client.Windows.Management.UserAndSecurityManagementWindow).Cast<Gtk.Dialog>().ToArray();
                foreach (var dialog in open)
                {
                    dialog.Respond(dialog is Client.Windows.Messages.ActionsMessageDialog ? Gtk.ResponseType.Ok : Gtk.ResponseType.Cancel);
                }

                return open.Length == 0 && UIManager.Ready && ConnectionManager.IsReady && ConnectionManager.DataSource.Engine is { Loading: false } && done();
            }))
            {
                idle.Restart();
            }

            return idle.Elapsed > TimeSpan.FromSeconds(1);
        }, TimeSpan.FromSeconds(30)), "open: " + gtk.Run(() => string.Join(", ", Gtk.Window.ListToplevels().Where(w => w.Visible).Select(w => w.GetType().Name))));
    }
}
