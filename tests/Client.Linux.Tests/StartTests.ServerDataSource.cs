using Client.Views.Controls;
using Client.Views.DataSources;
using Client.Views.Login;
using Client.Windows;
using Client.Windows.Messages;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

/// <summary>
/// A server data source added through File > Data Sources and made current, against stubs/RDMSServer on 127.0.0.1:
/// the sign-in opens the server's sign-in address in the browser (a stand-in xdg-open on PATH that keeps the address)
/// and the user signs in there. A wrong password is refused and the waiting window shows the server's refusal; the load
/// then asks again, and signed in with the right password the data source lists its vault.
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
        var browser = Directory.CreateTempSubdirectory("browser").FullName;
        var opened = Path.Combine(browser, "opened");
        File.WriteAllText(Path.Combine(browser, "xdg-open"), $"#!/bin/sh\necho \"$1\" > '{opened}'\n");
        File.SetUnixFileMode(Path.Combine(browser, "xdg-open"), UnixFileMode.UserRead | UnixFileMode.UserExecute);
        var path = Environment.GetEnvironmentVariable("PATH");
        Environment.SetEnvironmentVariable("PATH", browser + ":" + path);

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
