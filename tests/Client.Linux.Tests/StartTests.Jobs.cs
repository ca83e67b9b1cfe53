using Client.Views.Controls;
using Client.Views.DataSources;
using Client.Windows;
using Client.Windows.PasswordGenerator;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

/// <summary>
/// The main window's jobs the macOS program's UserJobsTests drive, from the Linux program's own controls: the status
/// bar's search field, and the Tools and File menu items (their action buttons' Execute, as a click runs it; a modal
/// window's Run is started from the main loop, and the test acts on the window while it runs).
/// </summary>
public partial class StartTests
{
    void Later(Action action) => gtk.Run(() => GLib.Idle.Add(() =>
    {
        action();
        return false;
    }));

    static Gtk.Button Named(Gtk.Widget window, string name) => Descendants(window).OfType<Gtk.Button>().First(b => b.Name == name);

    [Fact]
    public void TheSearchFieldsFilterIncludesTheMatchingEntries()
    {
        Start();
        var match = new Connection { Name = "Quick search target", ConnectionType = ConnectionType.SSHShell };
        var other = new Connection { Name = "Unrelated server", ConnectionType = ConnectionType.SSHShell };
        gtk.Run(() =>
        {
            ConnectionManager.AddConnection(ConnectionManager.DataSource, match);
            ConnectionManager.AddConnection(ConnectionManager.DataSource, other);
        });
        var search = gtk.Run(() => Field<Gtk.Entry>(Field<RDMStatusBar>(window, "statusBar"), "txtSearchEntry"));

        // The field's text is the filter; its timer applies it to the tree.
        gtk.Run(() => search.Text = "search targ");
        try
        {
            Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => FilterManager.LastAppliedFilter) == "search targ", TimeSpan.FromSeconds(10)));
            Assert.True(gtk.Run(() => FilterManager.Include(match)));
            Assert.False(gtk.Run(() => FilterManager.Include(other)));
            // No serial is registered: the licence check, which stays in force, leaves its one row in the tree in place of the entries.
            Assert.Equal(["lblNoEnterpriseLicenseFound"], gtk.Run(Rows));
        }
        finally
        {
            gtk.Run(() => search.Text = string.Empty);
            Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => FilterManager.LastAppliedFilter) == string.Empty, TimeSpan.FromSeconds(10)));
        }
    }

    /// <summary>The entries the navigation tree shows (its filtered model's rows).</summary>
    static List<string> Rows()
    {
        var names = new List<string>();
        Field<Client.Views.Navigation.NavigationConnectionTreeView>(window, "connectionTreeView").ConnectionTree.Model.Foreach((model, _, iter) =>
        {
            names.Add(model.GetValue(iter, 2) is Connection connection ? connection.Name : model.GetValue(iter, 1)?.ToString());
            return false;
        });
        return names;
    }

    [Fact]
    public void ThePasswordGeneratorGivesAPasswordOfTheDefaultModesLength()
    {
        Start();
        Later(() => UIManager.MainMenuManager.MnuPasswordGenerator.Execute(null, EventArgs.Empty));
        var generator = NextDialog<PasswordGeneratorWindow>();

        var (length, password) = gtk.Run(() =>
        {
            Named(generator, "butGenerate").Click();
            var store = Field<Gtk.TreeStore>(generator, "passwordStore");
            store.GetIterFirst(out var first);
            return (Field<Gtk.SpinButton>(Descendants(generator).OfType<Client.Views.PasswordGenerator.PasswordGeneratorDefaultView>().Single(), "spinMinimumLength").ValueAsInt, (string)store.GetValue(first, 0));
        });
        gtk.Run(() => generator.Respond(Gtk.ResponseType.Close));

        Assert.True(length > 0);
        Assert.Equal(length, password?.Length);
    }

    [Fact]
    public void TheDataSourceManagerSwitchesToANewXmlDataSourceAndBack()
    {
        Start();
        var local = ConnectionManager.DataSource;
        var file = Path.Combine(Directory.CreateTempSubdirectory("xml").FullName, "Connections.xml");

        // File > Data Sources, then its Add: the New data source dialog's XML type, and its editor's name and file.
        Later(() => UIManager.MainMenuManager.MnuDataSources.Execute(null, EventArgs.Empty));
        var manager = NextDialog<DataSourceOptionsWindow>();
        Later(() => Field<Gtk.Button>(manager, "butAdd").Click());
        var add = NextDialog<AddDataSourceWindow>();
        gtk.Run(() =>
        {
            var types = Field<Gtk.FlowBox>(add, "fbDataSources");
            types.SelectChild(types.Children.OfType<DataSourceEntry>().First(e => e.DataSource is XmlConnectionDataSource));
            Field<Gtk.Button>(add, "butOk").Click();
        });
        var editor = NextDialog<DataSourceWindow>();
        gtk.Run(() =>
        {
            var view = Descendants(editor).OfType<XmlConnectionView>().Single();
            Field<Gtk.Entry>(view, "txtName").Text = "Shared file";
            Field<Gtk.Entry>(view, "txtFilename").Text = file;
            Named(editor, "lblSave").Click();
        });
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => !editor.Visible && manager.CurrentDataSource is XmlConnectionDataSource), TimeSpan.FromSeconds(10)));
        gtk.Run(() => Named(manager, "butOk").Click());
        // The new file's first open asks for a master key: none.
        var masterKey = NextDialog<ChangeMasterKeyWindow>();
        gtk.Run(() => Named(masterKey, "butNoMasterKey").Click());
        Switched(() => (ConnectionManager.DataSource as XmlConnectionDataSource)?.FileName == file);

        // Back to the local data source, chosen in the manager.
        Later(() => UIManager.MainMenuManager.MnuDataSources.Execute(null, EventArgs.Empty));
        manager = NextDialog<DataSourceOptionsWindow>();
        gtk.Run(() =>
        {
            manager.CurrentDataSourceId = local.IDString;
            Named(manager, "butOk").Click();
        });
        Switched(() => ConnectionManager.DataSource.ID == local.ID);
    }

    /// <summary>
    /// Waits for a data source switch, closing the registration warning each data source's opening shows (as at the start).
    /// </summary>
    void Switched(Func<bool> done)
    {
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() =>
        {
            var warnings = Gtk.Window.ListToplevels().OfType<Client.Windows.Messages.ActionsMessageDialog>().Where(d => d.Visible).ToArray();
            foreach (var warning in warnings)
            {
                warning.Respond(Gtk.ResponseType.Ok);
            }

            return warnings.Length == 0 && UIManager.Ready && done();
        }), TimeSpan.FromSeconds(30)));
    }
}
