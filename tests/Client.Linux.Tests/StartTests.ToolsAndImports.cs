using Avalonia.LogicalTree;
using Client.Utils;
using Daldevel.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor;
using Client.Windows.ConnectionSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// Viewing a contact opens its tab; viewing another while that tab is open (its asset page still listening for
    /// option changes) opens a second, with no error from the GTK handlers of the editor it is built from.
    /// </summary>
    [Fact]
    public void ViewingContactsOpensTheirTabsWithoutErrors()
    {
        Start();
        var errors = new List<Exception>();
        GLib.UnhandledExceptionHandler handler = e => { errors.Add((Exception)e.ExceptionObject); e.ExitApplication = false; };
        GLib.ExceptionManager.UnhandledException += handler;
        try
        {
            var tabs = gtk.Run(() => EmbeddedViewManager.Children.Length);
            foreach (var name in new[] { "First contact", "Second contact" })
            {
                gtk.Run(() => ActionManager.ViewContact(new Connection { ConnectionType = ConnectionType.Contact, Name = name, OpenEmbedded = true }));
            }

            gtk.Settle();
            Assert.Empty(errors);
            var views = gtk.Run(() => EmbeddedViewManager.Children.Skip(tabs).Select(t => t.EmbeddedView).ToArray());
            Assert.Equal(2, views.Length);
            gtk.Run(() => views.ToList().ForEach(EmbeddedViewManager.Close));
        }
        finally
        {
            GLib.ExceptionManager.UnhandledException -= handler;
        }
    }

    /// <summary>
    /// Batch edit of two entries' general settings: the window opens on its general page, and the display mode chosen
    /// under its override is saved into both entries.
    /// </summary>
    [Fact]
    public void BatchEditSavesTheGeneralSettingsIntoEachEntry()
    {
        Start();
        var engine = gtk.Run(() => EngineCurrencyManager.CurrentUIEngine);
        var entries = new[] { "Batch one", "Batch two" }.Select(name => new Connection { ConnectionType = ConnectionType.SSHShell, Name = name, RepositoryID = engine.RepositoryID }).ToArray();
        gtk.Run(() => entries.ToList().ForEach(e => ConnectionManager.AddConnection(engine, e)));

        gtk.Run(() => GLib.Idle.Add(() => { ActionStateManager.EditEntriesGeneralSettingsState.Command(engine, new VirtualConnectionSource(entries)); return false; }));
        var warning = NextDialog<Client.Windows.Messages.ActionsMessageDialog>();
        gtk.Run(() => warning.Respond(Gtk.ResponseType.Ok));
        var batch = NextDialog<Client.Windows.BatchEdit.BatchEditGeneralSettingsWindow>();
        gtk.Run(() =>
        {
            var page = Descendants(batch).OfType<Client.Views.BatchEditViews.BatchEditGeneralSettingsView>().Single();
            Field<Gtk.CheckButton>(page, "chkOverrideDisplay").Active = true;
            Field<Gtk.ComboBox>(page, "cbDisplayMode").SetValue(ConnectionDisplayMode.External);
            Descendants(batch).OfType<Gtk.Button>().Single(b => b.Name == "butSave").Click();
        });

        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => entries.All(e => engine.FindConnection(e.ID.ToString())?.DisplayMode == ConnectionDisplayMode.External)), TimeSpan.FromSeconds(30)));
        warning = NextDialog<Client.Windows.Messages.ActionsMessageDialog>();
        gtk.Run(() => warning.Respond(Gtk.ResponseType.Ok));
        gtk.Run(() => entries.ToList().ForEach(e => ConnectionManager.DeleteConnection(engine.DataSource, e)));
    }

    /// <summary>
    /// The import menu's "SSH config file" item imports the hosts of the user's ~/.ssh/config: its selection list
    /// offers them as SSH entries.
    /// </summary>
    [Fact]
    public void TheSshConfigFileItemOffersTheHostsOfTheUsersSshConfig()
    {
        Start();
        var home = Environment.GetEnvironmentVariable("HOME");
        var userHome = Directory.CreateTempSubdirectory("ssh-config-home").FullName;
        File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(userHome, ".ssh")).FullName, "config"), "Host build-box\n    HostName build.example\n    User deploy\n");
        Environment.SetEnvironmentVariable("HOME", userHome);
        try
        {
            gtk.Run(() => GLib.Idle.Add(() => { UIManager.SessionMenuManager.MnuImportFromSSHConfigFile.ActionState.Command(EngineCurrencyManager.CurrentUIEngine, window); return false; }));
            var list = NextDialog<Gtk.Dialog>();
            var offered = gtk.Run(() =>
            {
                var rows = new List<Connection>();
                Field<Gtk.ListStore>(list, "storeImports").Foreach((model, _, iter) =>
                {
                    rows.Add((Connection)((RemoteDesktopManager.AddOn.ImportItem)model.GetValue(iter, 7)).Tag);
                    return false;
                });
                list.Respond(Gtk.ResponseType.Cancel);
                return rows;
            });

            Assert.Contains(offered, c => c.ConnectionType == ConnectionType.SSHShell && c.Terminal.Host == "build.example");
            // The refresh after the import checks the registration again.
            var warning = NextDialog<Client.Windows.Messages.ActionsMessageDialog>();
            gtk.Run(() => warning.Respond(Gtk.ResponseType.Ok));
        }
        finally
        {
            Environment.SetEnvironmentVariable("HOME", home);
        }
    }

    /// <summary>
    /// Certificates, for a user who has no .NET certificate store yet: the window opens on an empty list.
    /// </summary>
    [Fact]
    public void CertificatesOpensOnAnEmptyListWithoutACertificateStore()
    {
        Start();
        var home = Environment.GetEnvironmentVariable("HOME");
        Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("no-cert-store").FullName);
        try
        {
            gtk.Run(() => GLib.Idle.Add(() => { ActionStateManager.EditCertificates.Command(EngineCurrencyManager.CurrentUIEngine, window); return false; }));
            var certificates = NextDialog<Client.Windows.Select.SelectCertificateThumbprintWindow>();
            Assert.Equal(0, gtk.Run(() => Field<Gtk.TreeView>(certificates, "tvCertificates").Model.IterNChildren()));
            gtk.Run(() => certificates.Respond(Gtk.ResponseType.Cancel));
        }
        finally
        {
            Environment.SetEnvironmentVariable("HOME", home);
        }
    }

    /// <summary>
    /// The generic CSV import: the file chosen is read, its columns shown in the preview and offered in the mapping;
    /// Finish with the mappings offered lists the file's rows, and confirming that list adds them to the data source.
    /// </summary>
    [Fact]
    public void TheGenericCsvImportAddsTheRowsOfTheFileChosen()
    {
        Start();
        var engine = gtk.Run(() => EngineCurrencyManager.CurrentUIEngine);
        var file = Path.Combine(Directory.CreateTempSubdirectory("import-csv").FullName, "hosts.csv");
        File.WriteAllText(file, "Name,Host,UserName\nCsv router,router.example,admin\nCsv switch,switch.example,operator\n");

        gtk.Run(() => GLib.Idle.Add(() => { UIManager.SessionMenuManager.MnuImportSessionGenericCsv.ActionState.Command(engine, window); return false; }));
        var wizard = NextDialog<Client.Windows.Import.ImportGenericCsvWindow>();
        gtk.Run(() => GLib.Idle.Add(() => { Field<Gtk.Button>(wizard, "butBrowseFile").Click(); return false; }));
        var open = NextDialog<Gtk.FileChooserDialog>();
        gtk.Run(() => open.SetFilename(file));
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => open.Filename) == file, TimeSpan.FromSeconds(10)));
        gtk.Run(() => open.Respond(Gtk.ResponseType.Accept));
        gtk.Run(() => Field<Gtk.Button>(wizard, "butPrimary").Click());
        Assert.Equal(["Name", "Host", "UserName"], gtk.Run(() => Field<Gtk.TreeView>(wizard, "tvPreview").Columns.Select(c => c.Title).ToArray()));
        gtk.Run(() => Field<Gtk.Button>(wizard, "butPrimary").Click());
        Assert.Equal("page3", gtk.Run(() => Field<Gtk.Stack>(wizard, "pageStack").VisibleChildName));
        Assert.NotEmpty(gtk.Run(() => Field<Gtk.Box>(wizard, "boxMappings").Children));
        gtk.Run(() => GLib.Idle.Add(() => { Field<Gtk.Button>(wizard, "butPrimary").Click(); return false; }));

        var list = NextDialog<Client.Windows.Import.ImportItemsWindow>();
        gtk.Run(() => Descendants(list).OfType<Gtk.Button>().Single(b => b.Name == "butOk").Click());
        Connection[] added = null;
        Assert.True(SpinWait.SpinUntil(() => (added = gtk.Run(() => engine.DataSource.GetConnections().Where(c => c.Name.StartsWith("Csv ")).OrderBy(c => c.Name).ToArray())).Length == 2, TimeSpan.FromSeconds(30)));
        Assert.Equal([("Csv router", "router.example", "admin"), ("Csv switch", "switch.example", "operator")], added.Select(c => (c.Name, c.Host, c.HostUserName)));
        // The refreshes after the import check the registration again; their warnings are closed.
        Gtk.Dialog warning = null;
        while (SpinWait.SpinUntil(() => (warning = gtk.Run(() => Gtk.Window.ListToplevels().OfType<Client.Windows.Messages.ActionsMessageDialog>().FirstOrDefault(d => d.Visible))) != null, TimeSpan.FromSeconds(3)))
        {
            gtk.Run(() => warning.Respond(Gtk.ResponseType.Ok));
            gtk.Settle();
        }

        gtk.Run(() => added.ToList().ForEach(c => ConnectionManager.DeleteConnection(engine.DataSource, c)));
    }

    /// <summary>The port generator opens from its menu item and gives a free port.</summary>
    [Fact]
    public void ThePortGeneratorGivesAPort()
    {
        Start();
        gtk.Run(() => ActionStateManager.PortGeneratorState.Command(EngineCurrencyManager.CurrentUIEngine, window));
        var tool = NextDialog<Client.Windows.AvaloniaWindow<PortGeneratorViewModel>>();
        var view = gtk.Run(() => Field<BaseAvaloniaView<PortGeneratorViewModel>>(tool, "dialogView"));
        gtk.Run(() => view.GetLogicalDescendants().OfType<Avalonia.Controls.Button>().First().RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Avalonia.Controls.Button.ClickEvent)));

        var port = gtk.Run(() => view.ViewModel.GeneratedPort);
        Assert.InRange(port, 1, 65535);
        Assert.Contains(port, gtk.Run(() => view.GetLogicalDescendants().OfType<Avalonia.Controls.ListBox>().Single().Items.Cast<int>().ToArray()));
        gtk.Run(tool.Close);
    }

    /// <summary>
    /// TLS diagnostics opens from its menu item and reports the handshake with a local TLS server (a throw-away
    /// self-signed certificate): its protocol and the server's certificate.
    /// </summary>
    [Fact]
    public async Task TlsDiagnosticsReportsTheHandshakeWithALocalServer()
    {
        Start();
        using var key = System.Security.Cryptography.RSA.Create(2048);
        var request = new System.Security.Cryptography.X509Certificates.CertificateRequest("CN=tls.test", key, System.Security.Cryptography.HashAlgorithmName.SHA256, System.Security.Cryptography.RSASignaturePadding.Pkcs1);
        using var created = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
        using var certificate = System.Security.Cryptography.X509Certificates.X509CertificateLoader.LoadPkcs12(created.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Pfx), null);
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        var server = Task.Run(async () =>
        {
            using var client = await listener.AcceptTcpClientAsync();
            using var tls = new System.Net.Security.SslStream(client.GetStream());
            await tls.AuthenticateAsServerAsync(certificate);
        });

        gtk.Run(() => ActionStateManager.TlsDiagnosticsState.Command(EngineCurrencyManager.CurrentUIEngine, window));
        var tool = NextDialog<Client.Windows.AvaloniaWindow<TlsDiagnosticViewModel>>();
        var view = gtk.Run(() => Field<BaseAvaloniaView<TlsDiagnosticViewModel>>(tool, "dialogView"));
        var shown = gtk.Run(() =>
        {
            var fields = view.GetLogicalDescendants().OfType<Avalonia.Controls.TextBox>().ToArray();
            fields[0].Text = "localhost";
            fields[1].Text = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port.ToString();
            view.GetLogicalDescendants().OfType<Avalonia.Controls.Button>().Single().RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Avalonia.Controls.Button.ClickEvent));
            return view.GetLogicalDescendants().OfType<Avalonia.Controls.TextBlock>().Last();
        });
        await server.WaitAsync(TimeSpan.FromSeconds(30));
        listener.Stop();

        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => shown.Text ?? "").Contains("CN=tls.test"), TimeSpan.FromSeconds(30)), gtk.Run(() => shown.Text));
        Assert.Contains("Tls", gtk.Run(() => shown.Text));
        gtk.Run(tool.Close);
    }

    /// <summary>The FTP entry's page: the host, port, user and starting folder typed are saved into the entry's FTP settings.</summary>
    [Fact]
    public void TheEntryEditorSavesAnFtpEntrysPage()
    {
        var entry = new Connection { ConnectionType = ConnectionType.FTP };
        var editor = OpenNewEntryEditor(entry);
        gtk.Run(() =>
        {
            Field<Gtk.Entry>(Descendants(editor).OfType<Client.Views.Connections.BaseGeneralSettingsView>().Single(), "bpd").Text = "Files FTP";
            var page = Descendants(editor).OfType<Client.Views.Connections.ConnectionSettings.FileBrowser.FtpConnectionSettingsView>().Single();
            Field<Gtk.Entry>(page, "txtHost").Text = "ftp.example";
            Field<Client.Views.Controls.PortSelectorButton>(page, "portSelectorButton").Port = 2121;
            Field<Gtk.Entry>(page, "txtUsername").Text = "uploader";
            Field<Gtk.Entry>(page, "txtStartingLocation").Text = "/incoming";
        });

        SaveAndFind(editor, entry, c => c.Ftp.Host == "ftp.example" && c.Ftp.Port == 2121 && c.Ftp.UserName == "uploader" && c.Ftp.Directory == "/incoming");
    }
}
