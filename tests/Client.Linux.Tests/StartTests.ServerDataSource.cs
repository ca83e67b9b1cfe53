using Client.Views.Connections.ConnectionSettings;
using Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings;
using Client.Views.Controls;
using Client.Views.DataSources;
using Client.Views.Login;
using Client.Windows;
using Client.Windows.ConnectionSettings;
using Client.Windows.Messages;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

/// <summary>
/// A server data source added through File > Data Sources and made current, against stubs/RDMSServer on 127.0.0.1:
/// the sign-in opens the server's sign-in address in the browser (a stand-in xdg-open on PATH that keeps the address)
/// and the user signs in there. A wrong password is refused and the waiting window shows the server's refusal; the load
/// then asks again, and signed in with the right password the data source lists its vault. Signed in, it saves new entries
/// on the server, lists them again after a switch away and back, edits one under the server's edit lock (its new name
/// and password kept there, the lock released on closing), and deletes the other there.
/// </summary>
public partial class StartTests
{
    [Fact]
    public void AServerDataSourceRefusesAWrongPasswordThenSignsIn()
    {
        Start();
        var local = ConnectionManager.DataSource;
        var server = RDMSServer.Create(["--urls", "http://127.0.0.1:0", "--user", "rdmsuser", "--password", "server password", "--Logging:LogLevel:Default=Warning"]);
        server.StartAsync().GetAwaiter().GetResult();
        var path = Environment.GetEnvironmentVariable("PATH");
        var opened = AddServerDataSource(server);

        // A wrong password: the server refuses it, and the waiting window says so until closed.
        var waiting = SignIn(opened, "wrong password");
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => Field<Gtk.Label>(waiting, "lblMessage").Text) == "The user name or password is incorrect.", TimeSpan.FromSeconds(30)));
        Later(() => Field<Gtk.Button>(waiting, "butCancel").Click());
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => !waiting.Visible), TimeSpan.FromSeconds(30)));

        // The load asks again (its first call was refused without a token): the user signs in with the right password.
        SignIn(opened, "server password");
        Loaded(() => ConnectionManager.DataSource is RDMSConnectionDataSource { IsLogged: true } && ConnectionManager.DataSource.Engine != null);
        Environment.SetEnvironmentVariable("PATH", path);

        Assert.Equal("Default", gtk.Run(() => ConnectionManager.DataSource.Engine.Context.Repositories.Single(r => r.IDString == ConnectionManager.DataSource.RepositoryID).Name));
        SwitchTo(local.IDString);
        server.DisposeAsync().AsTask().Wait();
    }

    [Fact]
    public void AServerDataSourceSavesTwoNewEntriesListsThemAgainEditsOneAndDeletesTheOther()
    {
        Start();
        var local = ConnectionManager.DataSource;
        var server = RDMSServer.Create(["--urls", "http://127.0.0.1:0", "--user", "rdmsuser", "--password", "server password", "--Logging:LogLevel:Default=Warning"]);
        server.StartAsync().GetAwaiter().GetResult();
        var path = Environment.GetEnvironmentVariable("PATH");
        SignIn(AddServerDataSource(server), "server password");
        ServerLoaded(() => ConnectionManager.DataSource is RDMSConnectionDataSource { IsLogged: true });
        Environment.SetEnvironmentVariable("PATH", path);
        var serverId = gtk.Run(() => ConnectionManager.DataSource.IDString);

        // Two entries added to the empty vault, through the add action's steps (past its licence-gated button) and the entry editor.
        foreach (var name in new[] { "Web server", "Mail server" })
        {
            var entry = new Connection { ConnectionType = ConnectionType.SSHShell };
            Later(() =>
            {
                entry.RepositoryID = EngineCurrencyManager.CurrentUIEngine.RepositoryID;
                ActionManager.PrepareAddConnection(window, entry);
                ActionManager.AddConnection(entry, true, true, false);
            });
            var editor = NextDialog<BaseConnectionSettingsWindow>();
            gtk.Run(() =>
            {
                Field<Gtk.Entry>(Descendants(editor).OfType<ConnectionGeneralSettingsView>().Single(), "bpd").Text = name;
                Field<Gtk.Entry>(Descendants(editor).OfType<SshShellConnectionSettingsGeneralView>().Single(), "txtHost").Text = "10.0.0.5";
                Field<Gtk.Button>(editor, "butSave").Click();
            });
            ServerLoaded(() => ConnectionManager.DataSource.Engine.Connections.Any(c => c.ID == entry.ID));
        }

        // Away to the local data source and back: the server lists both.
        SwitchTo(local.IDString);
        SwitchTo(serverId);
        ServerLoaded(() => true);
        Assert.Equal(["Mail server", "Web server"], gtk.Run(() => ConnectionManager.DataSource.Engine.Connections.Select(c => c.Name).Order().ToArray()));

        // One edited through the edit action's steps (past its licence-gated button): the editor opens under the server's
        // edit lock; its name and password changed and saved, the server lists the new name after a switch away and back,
        // the password history shows the change, and the entry opens again (the lock was released on closing).
        var web = gtk.Run(() => ConnectionManager.DataSource.Engine.Connections.Single(c => c.Name == "Web server"));
        var edit = Run<BaseConnectionSettingsWindow>(() => ActionStateManager.EditConnectionState.Command(EngineCurrencyManager.CurrentUIEngine, new VirtualConnectionSource(web)));
        gtk.Run(() =>
        {
            Field<Gtk.Entry>(Descendants(edit).OfType<ConnectionGeneralSettingsView>().Single(), "bpd").Text = "Web server 2";
            Field<PasswordEntry>(Descendants(edit).OfType<SshShellConnectionSettingsGeneralView>().Single(), "txtPassword").Password = "secret-1";
            Field<Gtk.Button>(edit, "butSave").Click();
        });
        ServerLoaded(() => !edit.Visible);
        SwitchTo(local.IDString);
        SwitchTo(serverId);
        ServerLoaded(() => true);
        Assert.Equal(["Mail server", "Web server 2"], gtk.Run(() => ConnectionManager.DataSource.Engine.Connections.Select(c => c.Name).Order().ToArray()));
        web = gtk.Run(() => ConnectionManager.DataSource.Engine.Connections.Single(c => c.ID == web.ID));
        var history = Run<PasswordHistoryWindow>(() => ActionStateManager.ViewPasswordHistoryState.Command(EngineCurrencyManager.CurrentUIEngine, new VirtualConnectionSource(web)));
        var changes = new List<Daldevel.RemoteDesktopManager.Business.PasswordHistory>();
        gtk.Run(() =>
        {
            Field<Gtk.ListStore>(history, "storePasswordHistory").Foreach((model, _, row) => { changes.Add((Daldevel.RemoteDesktopManager.Business.PasswordHistory)model.GetValue(row, 6)); return false; });
            Field<Gtk.Button>(history, "butOk").Click();
        });
        Assert.Equal("secret-1", Assert.Single(changes).Password);
        edit = Run<BaseConnectionSettingsWindow>(() => ActionStateManager.EditConnectionState.Command(EngineCurrencyManager.CurrentUIEngine, new VirtualConnectionSource(web)));
        gtk.Run(() => Named(edit, "butCancel").Click());
        ServerLoaded(() => !edit.Visible);

        // One deleted, through the delete action's steps (past its licence-gated button), with no instance of the data
        // source left but the loaded one (its engine holds it weakly): the delete runs to its end (its wait window closes;
        // the server's log of the deletion taken), and the server no longer lists it.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        var mail = gtk.Run(() => ConnectionManager.DataSource.Engine.Connections.Single(c => c.Name == "Mail server"));
        var question = Run<ActionsMessageDialog>(() => ActionStateManager.DeleteConnectionState.Command(EngineCurrencyManager.CurrentUIEngine, new VirtualConnectionSource(mail)));
        gtk.Run(() => Descendants(question).OfType<Gtk.Button>().Single(b => b.Label == "lblYes").Click());
        ServerLoaded(() => ConnectionManager.DataSource.Engine.Connections.All(c => c.ID != mail.ID) && !Gtk.Window.ListToplevels().OfType<WaitProgressWindow>().Any(w => w.Visible));
        SwitchTo(local.IDString);
        SwitchTo(serverId);
        ServerLoaded(() => true);
        Assert.Equal(["Web server 2"], gtk.Run(() => ConnectionManager.DataSource.Engine.Connections.Select(c => c.Name).ToArray()));
        SwitchTo(local.IDString);
        server.DisposeAsync().AsTask().Wait();
    }

    /// <summary>
    /// Waits for the current server data source's load to have run to its end: a switch's stays on the engine's entries of
    /// the last load while it signs in and checks the licence (its warning and window are closed as a user would), and the
    /// instance it loads has its user's rights once its security is loaded, at the end.
    /// </summary>
    void ServerLoaded(Func<bool> done) =>
        Loaded(() => ConnectionManager.DataSource.Engine.Context.AllowDelete && done());

    /// <summary>
    /// Adds a server data source for the stand-in through File > Data Sources and makes it current; its sign-in address
    /// opens in a stand-in browser (an xdg-open first on PATH), whose file is returned.
    /// </summary>
    string AddServerDataSource(Microsoft.AspNetCore.Builder.WebApplication server)
    {
        var browser = Directory.CreateTempSubdirectory("browser").FullName;
        var opened = Path.Combine(browser, "opened");
        File.WriteAllText(Path.Combine(browser, "xdg-open"), $"#!/bin/sh\necho \"$1\" > '{opened}'\n");
        File.SetUnixFileMode(Path.Combine(browser, "xdg-open"), UnixFileMode.UserRead | UnixFileMode.UserExecute);
        Environment.SetEnvironmentVariable("PATH", browser + ":" + Environment.GetEnvironmentVariable("PATH"));

        Later(() => UIManager.MainMenuManager.MnuDataSources.Execute(null, EventArgs.Empty));
        var manager = NextDialog<DataSourceOptionsWindow>();
        Later(() => Field<Gtk.Button>(manager, "butAdd").Click());
        var add = NextDialog<AddDataSourceWindow>();
        gtk.Run(() =>
        {
            var types = Field<Gtk.FlowBox>(add, "fbDataSources");
            types.SelectChild(types.Children.OfType<DataSourceEntry>().First(e => e.DataSource is RDMSConnectionDataSource));
            Field<Gtk.Button>(add, "butOk").Click();
        });
        var editor = NextDialog<DataSourceWindow>();
        gtk.Run(() =>
        {
            var view = Descendants(editor).OfType<RDMSConnectionView>().Single();
            Field<Gtk.Entry>(view, "txtName").Text = "Team server";
            Field<Gtk.ComboBox>(view, "cbUsername").Entry.Text = "rdmsuser";
            Field<Gtk.ComboBox>(view, "cbHost").Entry.Text = server.Urls.First();
        });
        Later(() => Named(editor, "lblSave").Click());
        // Plain HTTP is only warned of.
        var warning = NextDialog<ActionsMessageDialog>();
        gtk.Run(() => warning.Respond(Gtk.ResponseType.Ok));
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => !editor.Visible && manager.CurrentDataSource is RDMSConnectionDataSource), TimeSpan.FromSeconds(10)));
        Later(() => Named(manager, "butOk").Click());

        return opened;
    }

    /// <summary>The user signs in at the address the program opened; returns the waiting window.</summary>
    BRAROVANAuthenticationWaitingView SignIn(string opened, string password)
    {
        var waiting = NextDialog<BRAROVANAuthenticationWaitingView>();
        Assert.True(SpinWait.SpinUntil(() => File.Exists(opened) && File.ReadAllText(opened).Contains('\n'), TimeSpan.FromSeconds(30)));
        var address = File.ReadAllText(opened).Trim();
        File.Delete(opened);
        using var http = new HttpClient();
        Assert.True(http.PostAsync(address, new FormUrlEncodedContent(new Dictionary<string, string> { ["username"] = "rdmsuser", ["password"] = password })).Result.IsSuccessStatusCode);
        return waiting;
    }
}
