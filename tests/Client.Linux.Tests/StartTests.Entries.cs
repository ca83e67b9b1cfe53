using Client.Views.Connections.ConnectionSettings;
using Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings;
using Client.Windows.ConnectionSettings;
using Client.Windows.Messages;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

/// <summary>
/// The entry jobs from the main window's actions: its edit and delete actions' states are off without a licence (as
/// its add button's), so the tests run their commands, with the entry as the selection (the core's VirtualConnectionSource).
/// </summary>
public partial class StartTests
{
    [Fact]
    public void TheEntryEditorSavesAChangedEntry()
    {
        Start();
        var entry = Saved("Web server");

        var editor = Run<BaseConnectionSettingsWindow>(() => ActionStateManager.EditConnectionState.Command(EngineCurrencyManager.CurrentUIEngine, new VirtualConnectionSource(entry)));
        gtk.Run(() =>
        {
            Field<Gtk.Entry>(Descendants(editor).OfType<ConnectionGeneralSettingsView>().Single(), "bpd").Text = "Web server 2";
            Field<Gtk.Button>(editor, "butSave").Click();
        });

        // The refresh the edit action runs on its source after its save, on the main window (its edit button's source):
        // the program takes the saved entry in with no switch, in its list and in the editor opened again from it.
        gtk.Run(() => GLib.Idle.Add(() => { UIManager.FrmMain.RefreshView(false); return false; }));
        CloseTheRegistrationWarning();
        Assert.Contains(gtk.Run(() => ConnectionManager.DataSource.Engine.Connections), c => c.ID == entry.ID && c.Name == "Web server 2");
        var again = Run<BaseConnectionSettingsWindow>(() => ActionStateManager.EditConnectionState.Command(EngineCurrencyManager.CurrentUIEngine, new VirtualConnectionSource(ConnectionManager.DataSource.Engine.Connections.Single(c => c.ID == entry.ID))));
        Assert.Equal("Web server 2", gtk.Run(() => Field<Gtk.Entry>(Descendants(again).OfType<ConnectionGeneralSettingsView>().Single(), "bpd").Text));
        gtk.Run(() => again.Respond(Gtk.ResponseType.Cancel));
        Assert.Contains(Stored(), c => c.ID == entry.ID && c.Name == "Web server 2");
    }

    [Fact]
    public void AChangedPasswordIsKeptInThePasswordHistoryOnce()
    {
        Start();
        var entry = Saved("Vault server");
        var changed = DateTime.Now;

        foreach (var name in new[] { "Vault server", "Vault server 2" })
        {
            var editor = Run<BaseConnectionSettingsWindow>(() => ActionStateManager.EditConnectionState.Command(EngineCurrencyManager.CurrentUIEngine, new VirtualConnectionSource(entry)));
            gtk.Run(() =>
            {
                Field<Gtk.Entry>(Descendants(editor).OfType<ConnectionGeneralSettingsView>().Single(), "bpd").Text = name;
                Field<Client.Views.Controls.PasswordEntry>(Descendants(editor).OfType<SshShellConnectionSettingsGeneralView>().Single(), "txtPassword").Password = "secret-1";
                Field<Gtk.Button>(editor, "butSave").Click();
            });
            Assert.True(SpinWait.SpinUntil(() => Stored().Any(c => c.ID == entry.ID && c.Name == name && c.Terminal.Password == "secret-1"), TimeSpan.FromSeconds(30)));
        }

        var history = Stored().Single(c => c.ID == entry.ID).MetaInformation.PasswordHistory;
        Assert.Equal("secret-1", Assert.Single(history).Password);
        Assert.InRange(history[0].ModifiedDateTime, changed, DateTime.Now);
    }

    [Fact]
    public void DeletingAnEntryAsksThenRemovesIt()
    {
        Start();
        var entry = Saved("Old server");

        var question = Run<ActionsMessageDialog>(() => ActionStateManager.DeleteConnectionState.Command(EngineCurrencyManager.CurrentUIEngine, new VirtualConnectionSource(entry)));
        Assert.Contains("DoYouReallyWantToDeleteX", gtk.Run(() => string.Join(" ", Descendants(question).OfType<Gtk.Label>().Select(l => l.Text))));
        gtk.Run(() => Descendants(question).OfType<Gtk.Button>().Single(b => b.Label == "lblYes").Click());

        Assert.True(SpinWait.SpinUntil(() => Stored().All(c => c.ID != entry.ID), TimeSpan.FromSeconds(30)));
        CloseTheRegistrationWarning();
    }

    [Fact]
    public void TheEntryEditorRefusesAnEmptyName()
    {
        Start();
        var entry = Saved("Named server");

        var editor = Run<BaseConnectionSettingsWindow>(() => ActionStateManager.EditConnectionState.Command(EngineCurrencyManager.CurrentUIEngine, new VirtualConnectionSource(entry)));
        gtk.Run(() =>
        {
            Field<Gtk.Entry>(Descendants(editor).OfType<ConnectionGeneralSettingsView>().Single(), "bpd").Text = "";
            GLib.Idle.Add(() => { Field<Gtk.Button>(editor, "butSave").Click(); return false; });
        });

        var error = NextDialog<ActionsMessageDialog>();
        Assert.Contains("TheEntryNameIsRequired", gtk.Run(() => string.Join(" ", Descendants(error).OfType<Gtk.Label>().Select(l => l.Text))));
        gtk.Run(() => error.Respond(Gtk.ResponseType.Ok));
        Assert.True(gtk.Run(() => editor.Visible));
        gtk.Run(() => editor.Respond(Gtk.ResponseType.Cancel));
        Assert.Contains(Stored(), c => c.ID == entry.ID && c.Name == "Named server");
    }

    // An entry added to the local data source as the program adds one (ConnectionManager.AddConnection).
    Connection Saved(string name)
    {
        var entry = new Connection { Name = name, ConnectionType = ConnectionType.SSHShell, Host = "127.0.0.1" };
        gtk.Run(() => ConnectionManager.AddConnection(ConnectionManager.DataSource.Engine, entry));
        return entry;
    }

    // The entries the data source holds (read from its database).
    Connection[] Stored() => gtk.Run(() => ConnectionManager.DataSource.GetConnections());

    // The refresh after a change checks the registration again; its warning is closed as at the start.
    void CloseTheRegistrationWarning()
    {
        var warning = NextDialog<ActionsMessageDialog>();
        Assert.Contains("TrialIsExpired", gtk.Run(() => string.Join(" ", Descendants(warning).OfType<Gtk.Label>().Select(l => l.Text))));
        gtk.Run(() => warning.Respond(Gtk.ResponseType.Ok));
    }

    // Runs a modal action from the main loop (an error in it fails the test) and returns the dialog it opens.
    T Run<T>(System.Action action) where T : Gtk.Window
    {
        Exception error = null;
        gtk.Run(() => GLib.Idle.Add(() =>
        {
            try { action(); } catch (Exception e) { error = e; }
            return false;
        }));
        SpinWait.SpinUntil(() => error != null || gtk.Run(() => Gtk.Window.ListToplevels().OfType<T>().Any(d => d.Visible)), TimeSpan.FromSeconds(30));
        Assert.Null(error);
        return NextDialog<T>();
    }
}
