using Client.Views.Controls;
using Client.Views.DataSources;
using Client.Views.Embedded;
using Client.Windows;
using Client.Windows.Messages;
using Client.Windows.Reports;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

/// <summary>
/// The jobs that reach the services the Linux start registers beside the GTK initializer's: the reports (the report
/// service's templates) in the report viewer, an entry's copy and paste and the SSH key generator's copy (GTK's
/// clipboard), and a new SQLite data source's save (the desktop keyring's keychain service).
/// </summary>
public partial class StartTests
{
    [Fact]
    public void TheEntriesReportShowsTheEntriesInTheReportViewer()
    {
        Assert.Contains("Saved first", RunReport<ConnectionReportDescriptor>());
    }

    [Fact]
    public void TheHtmlExportReportShowsTheEntriesPage()
    {
        Assert.Contains("<h2>", RunReport<HtmlExportConnectionsDescriptor>());
    }

    // Reports > More reports (its state's command: the state is off without a licence): the report picked in the list
    // and run; the content of the viewer tab it opens.
    string RunReport<T>() where T : ReportDescriptor
    {
        Start();
        var list = Run<ReportListWindow>(() => ActionStateManager.ReportsState.Command(EngineCurrencyManager.CurrentUIEngine, window));
        gtk.Run(() =>
        {
            var reports = Field<Gtk.FlowBox>(list, "fbReportTypes");
            reports.SelectChild(reports.Children.OfType<ReportTypeItem>().First(r => r.ReportDescriptor is T));
            Field<Gtk.Button>(list, "butOk").Click();
        });

        EmbeddedReportViewerView viewer = null;
        Assert.True(SpinWait.SpinUntil(() => (viewer = gtk.Run(() => Descendants(window).OfType<EmbeddedReportViewerView>().FirstOrDefault(v => v.ReportDescriptor is T))) != null, TimeSpan.FromSeconds(30)));
        return gtk.Run(() => Field<ReportResult>(viewer, "reportResult").Content);
    }

    [Fact]
    public void AnEntryCopiedToTheClipboardIsPastedAsANewEntry()
    {
        Start();
        var entry = Saved("Copied server");
        var engine = gtk.Run(() => EngineCurrencyManager.CurrentUIEngine);

        var options = Run<CopyOptionsWindow>(() => ActionStateManager.ClipboardCopyState.Command(engine, new VirtualConnectionSource(entry)));
        gtk.Run(() => Named(options, "butOk").Click());
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => new ConnectionControlStates(engine, window).CanPaste), TimeSpan.FromSeconds(10)));

        gtk.Run(() => GLib.Idle.Add(() => { ActionStateManager.ClipboardPasteState.Command(engine, new VirtualConnectionSource(entry)); return false; }));
        Assert.True(SpinWait.SpinUntil(() => Stored().Count(c => c.Name == "Copied server") == 2, TimeSpan.FromSeconds(30)));
        CloseTheRegistrationWarning();
    }

    [Fact]
    public void TheSshKeyGeneratorCopiesTheNewPublicKey()
    {
        Start();
        Later(() => UIManager.MainMenuManager.MnuSSHKeyGenerator.Execute(null, EventArgs.Empty));
        var generator = NextDialog<SSHKeyGeneratorWindow>();

        Later(() => Field<Gtk.Button>(generator, "butGenerate").Click());
        var message = NextDialog<ActionsMessageDialog>();
        Assert.Contains("NewPublicKeyHasBeenCopiedInTheClipboard", gtk.Run(() => string.Join(" ", Descendants(message).OfType<Gtk.Label>().Select(l => l.Text))));
        gtk.Run(() => message.Respond(Gtk.ResponseType.Ok));

        var publicKey = gtk.Run(() => Field<Gtk.TextView>(generator, "txtPublicKey").Buffer.Text);
        Assert.Contains("PUBLIC KEY", publicKey);
        Assert.Equal(publicKey, gtk.Run(() => Kernel.ClipboardService.GetText()));
        gtk.Run(() => generator.Respond(Gtk.ResponseType.Close));
    }

    /// <summary>
    /// The data source's two-factor settings (the menu's command past its enterprise check): the configuration window
    /// opens in data source mode, on the data source's settings, and closes with its Close.
    /// </summary>
    [Fact]
    public void TheDataSourcesTwoFactorSettingsOpenInTheirWindow()
    {
        Start();
        var dataSource = gtk.Run(() => ConnectionManager.DataSource);

        var settings = Run<Client.Windows.TwoFactorAuthentication.TwoFactorConfigurationWindow>(() => ActionManager.EditDataSourceMFA(dataSource));
        Assert.Same(dataSource, gtk.Run(() => settings.DataSource));
        gtk.Run(() => Field<Gtk.Button>(settings, "butClose").Click());
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => !settings.Visible), TimeSpan.FromSeconds(10)));
    }

    /// <summary>
    /// A new SQLite file asks for its password each time by default, so its save drops the keychain's saved key (the
    /// desktop keyring, which this machine doesn't run: the keyring answers that it holds nothing).
    /// </summary>
    [Fact]
    public void ANewSqliteDataSourceIsSaved()
    {
        Start();
        var file = Path.Combine(Directory.CreateTempSubdirectory("sqlite").FullName, "Team.db");

        Later(() => UIManager.MainMenuManager.MnuDataSources.Execute(null, EventArgs.Empty));
        var manager = NextDialog<DataSourceOptionsWindow>();
        Later(() => Field<Gtk.Button>(manager, "butAdd").Click());
        var add = NextDialog<AddDataSourceWindow>();
        gtk.Run(() =>
        {
            var types = Field<Gtk.FlowBox>(add, "fbDataSources");
            types.SelectChild(types.Children.OfType<DataSourceEntry>().First(e => e.DataSource is SQLiteConnectionDataSource));
            Field<Gtk.Button>(add, "butOk").Click();
        });
        var editor = NextDialog<DataSourceWindow>();
        gtk.Run(() =>
        {
            var view = Descendants(editor).OfType<SQLiteConnectionView>().Single();
            Assert.True(Field<Gtk.CheckButton>(view, "ckbAlwaysAskPassword").Active);
            Field<Gtk.Entry>(view, "txtName").Text = "Team file";
            Field<Gtk.Entry>(view, "txtDatabase").Text = file;
            Named(editor, "lblSave").Click();
        });

        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => !editor.Visible && manager.CurrentDataSource is SQLiteConnectionDataSource { Name: "Team file" }), TimeSpan.FromSeconds(10)));
        gtk.Run(() => manager.Respond(Gtk.ResponseType.Cancel));
    }

    /// <summary>
    /// The keychain is the desktop keyring, which runs only in a desktop session (a session bus with a secret service):
    /// a data source's key saved, read back, and dropped as a new data source's save drops it.
    /// </summary>
    [Fact]
    public void TheKeychainKeepsADataSourcesKeyInTheDesktopKeyring()
    {
        Assert.SkipWhen(Environment.GetEnvironmentVariable("DBUS_SESSION_BUS_ADDRESS") == null, "No desktop session here: no keyring runs.");
        Start();
        var service = Guid.NewGuid().ToString();
        var keychain = Kernel.KeychainService;

        Assert.True(keychain.SaveByteArrayToKeychain(service, Kernel.ApplicationService.ApplicationName, [1, 2, 3]));
        Assert.Equal([1, 2, 3], keychain.LoadByteArrayFromKeychain(service, Kernel.ApplicationService.ApplicationName));
        Assert.True(keychain.SaveByteArrayToKeychain(service, Kernel.ApplicationService.ApplicationName, []));
        Assert.Empty(keychain.LoadByteArrayFromKeychain(service, Kernel.ApplicationService.ApplicationName));
        Assert.Null(keychain.LoadByteArrayFromKeychain(Guid.NewGuid().ToString(), Kernel.ApplicationService.ApplicationName));
    }
}
