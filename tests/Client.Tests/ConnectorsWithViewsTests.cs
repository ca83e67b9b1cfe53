using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Tests;

/// <summary>
/// Entries of the kinds whose connectors came in with their views (TeamViewer, Splunk, Dropbox, ...), opened from the
/// started program behind the registration check, as OpenEntryTests open the others.
/// </summary>
public class ConnectorsWithViewsTests : IClassFixture<StartedProgram>
{
    public ConnectorsWithViewsTests(StartedProgram program)
    {
    }

    static ConnectionResult Open(Connection connection, bool embedded = true, bool onMain = false)
    {
        connection.Name = "Open " + connection.ConnectionType;
        connection.OpenEmbedded = embedded;
        var dataSource = ConnectionManager.DataSource;
        ConnectionManager.AddConnection(dataSource, connection);
        try
        {
            Assert.True(RegistrationManager.IsLimitedMode());
            var connector = Kernel.ConnectionTypeService.FindConnector(connection.ConnectionType, connection.ConnectionSubType).CreateConnector(connection, OpenConnectionMode.Default);
            return !onMain ? connector.Connect(connection, OpenConnectionMode.Default, null) : StartedProgram.OnMain(() => connector.Connect(connection, OpenConnectionMode.Default, null));
        }
        finally
        {
            ConnectionManager.DeleteConnection(dataSource, connection, ConnectionDataSourceDestination.Default);
        }
    }

    static T View<T>(ConnectionResult result)
    {
        var embedded = Assert.IsType<EmbeddedConnectionResult>(result);
        return Assert.IsType<T>(Assert.IsAssignableFrom<IFormConnectionContainer>(embedded.EmbeddedContainer).EmbeddedView);
    }

    static object Outlet(object view, string name) =>
        view.GetType().GetProperty(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.GetValue(view);

    /// <summary>The TeamViewer connector starts the TeamViewer application, which isn't installed here: it says so and
    /// opens nothing.</summary>
    [Fact]
    public void ATeamViewerEntryFindsNoTeamViewerApplication()
    {
        var connection = new Connection { ConnectionType = ConnectionType.TeamViewer };
        connection.TeamViewer.ID = "123456789";
        Assert.Null(Open(connection, false, true));
    }

    /// <summary>A Splunk entry opens its web page in a tab, on the entry's host (the stand-in's web view loads no page).</summary>
    [Fact]
    public void ASplunkEntryOpensItsPageOnTheEntrysHost()
    {
        string url = $"https://127.0.0.1:{Peers.FreePort()}/";
        var connection = new Connection { ConnectionType = ConnectionType.Splunk };
        connection.Splunk.Host = url;
        var view = View<EmbeddedSplunkViewController>(Open(connection));

        Assert.Equal(url, StartedProgram.OnMain(() => view.WebBrowser?.MainFrameUrl));
        StartedProgram.OnMain(view.Close);
    }

    /// <summary>A Dropbox entry (its connector is registered as the external one) opens the Dropbox explorer in a tab: the local tree shows the entry's folder, and the
    /// account can't be reached (Dropbox isn't here), so the view shows it is not connected and logs why.</summary>
    [Fact]
    public void ADropboxEntryOpensItsExplorerAndShowsItIsNotConnected()
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        var connection = new Connection { ConnectionType = ConnectionType.DropBoxExplorer };
        connection.DropBox.UserToken = "token";
        connection.DropBox.LocalPath = folder;
        var view = View<EmbeddedDropBoxExplorerViewController>(Open(connection, false));

        Assert.Equal(folder, view.LocalRootNode.Path);
        Assert.Equal(UIResources.lblNotConnected, StartedProgram.OnMain(() => ((AppKit.NSTextField)Outlet(view, "lblUserCreds")).StringValue));
        Assert.Contains("Dropbox is not reachable", StartedProgram.OnMain(() => ((AppKit.NSTextView)Outlet(view, "txtLogs")).Value));
        StartedProgram.OnMain(view.Close);
    }

    /// <summary>An S3 entry (its connector is registered as the external one) opens the S3 explorer in a tab, whose
    /// root lists the buckets, with their region, of the entry's service address (a small S3 answering on 127.0.0.1).</summary>
    [Fact]
    public async Task AnS3EntryOpensItsExplorerAndListsTheBuckets()
    {
        using var s3 = new System.Net.HttpListener();
        int port = Peers.FreePort();
        s3.Prefixes.Add($"http://127.0.0.1:{port}/");
        s3.Start();
        _ = Task.Run(async () =>
        {
            while (s3.IsListening)
            {
                var context = await s3.GetContextAsync();
                string body = context.Request.Url!.Query.Contains("location")
                    ? "<LocationConstraint xmlns=\"http://s3.amazonaws.com/doc/2006-03-01/\">eu-west-1</LocationConstraint>"
                    : "<ListAllMyBucketsResult xmlns=\"http://s3.amazonaws.com/doc/2006-03-01/\"><Owner><ID>1</ID></Owner><Buckets><Bucket><Name>photos</Name><CreationDate>2024-01-01T00:00:00.000Z</CreationDate></Bucket></Buckets></ListAllMyBucketsResult>";
                var bytes = System.Text.Encoding.UTF8.GetBytes(body);
                context.Response.ContentType = "application/xml";
                await context.Response.OutputStream.WriteAsync(bytes);
                context.Response.Close();
            }
        });
        var connection = new Connection { ConnectionType = ConnectionType.S3 };
        connection.S3.S3Provider = S3ProviderType.CreditCloud;
        connection.S3.ServiceURL = $"http://127.0.0.1:{port}";
        connection.S3.ForcePathStyle = true;
        connection.S3.AccessKeyId = "key";
        connection.S3.SecretAccessKeyID = "secret";
        var view = View<EmbeddedS3ViewController>(Open(connection, false));
        var root = (FtpNode)typeof(EmbeddedS3ViewController).GetField("rootNode", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.GetValue(view)!;
        for (int i = 0; i < 100 && StartedProgram.OnMain(() => root.ChildrenCount) == 0; i++)
        {
            await Task.Delay(100);
        }

        var bucket = StartedProgram.OnMain(() => root.Children.ToManagedArray<FtpNode>().Single());
        Assert.Equal(("photos (eu-west-1)", "photos/"), (bucket.Name, bucket.Path));
        StartedProgram.OnMain(view.Close);
    }

    /// <summary>The RTF document entry's editor (the settings-view factory's page for its kind) shows the entry's text and
    /// saves an edited text back into the entry under a new embedded-data id.</summary>
    [Fact]
    public void TheRtfDocumentEditorSavesTheEditedTextUnderANewId()
    {
        var entry = new Connection { ConnectionType = ConnectionType.Document };
        (entry.Document.EmbeddedData, entry.Document.EmbeddedDataID) = (System.Text.Encoding.UTF8.GetBytes("old text"), "id1");
        var editor = Assert.IsType<TextRtfDocumentSettingsViewController>(StartedProgram.OnMain(() =>
        {
            var created = ViewControllerFactories.SettingsView.CreateController(new TextRtfDocumentTypeDescriptor());
            created.ConnectionModel = new Client.Scaffolds.ConnectionModel(entry);
            created.LoadConnectionInControls(entry);
            return created;
        }));

        Assert.Equal("old text", StartedProgram.OnMain(() => { _ = editor.View; return editor.EditedText.Value; }));
        StartedProgram.OnMain(() => editor.EditedText = new NSAttributedString("new text"));
        Assert.True(StartedProgram.OnMain(editor.OnBeforeOKClick));
        Assert.NotEqual("id1", entry.Document.EmbeddedDataID);
        Assert.Equal("new text", System.Text.Encoding.UTF8.GetString(entry.Document.EmbeddedData));
    }

    /// <summary>The proxy tunnel entry's editor refuses a tunnel without a local port (not opened as a VPN with a
    /// dynamic port) and saves a complete one into the entry.</summary>
    [Fact]
    public void TheProxyTunnelEditorRequiresALocalPort()
    {
        var entry = new Connection { ConnectionType = ConnectionType.ProxyTunnel };
        var editor = Assert.IsType<ProxyTunnelConnectionSettingsViewController>(StartedProgram.OnMain(() =>
        {
            var created = ViewControllerFactories.SettingsView.CreateController(new ProxyTunnelConnectionTypeDescriptor());
            created.ConnectionModel = new Client.Scaffolds.ConnectionModel(entry);
            created.LoadConnectionInControls(entry);
            _ = created.View;
            return created;
        }));
        StartedProgram.OnMain(() =>
        {
            var tunnel = editor.ConnectionModel.ProxyTunnel;
            (tunnel.ProxyHost, tunnel.LocalHost, tunnel.Host, tunnel.Port) = ("127.0.0.1", "127.0.0.1", "server", 22);
        });

        Assert.False(StartedProgram.OnMain(editor.OnBeforeOKClick));
        StartedProgram.OnMain(() => editor.ConnectionModel.ProxyTunnel.LocalPort = 8080);
        Assert.True(StartedProgram.OnMain(editor.OnBeforeOKClick));
        Assert.Equal(("127.0.0.1", 8080, "server"), (entry.ProxyTunnel.ProxyHost, entry.ProxyTunnel.LocalPort, entry.ProxyTunnel.Host));
    }

    /// <summary>The SonicWall VPN page's reset clears the SonicWall settings of the entry it shows (its view, whose tabs
    /// the nib holds, isn't loaded: the stand-in has no nib).</summary>
    [Fact]
    public void TheSonicWallVpnPageResetClearsItsSettings()
    {
        var entry = new Connection { ConnectionType = ConnectionType.VPN };
        (entry.VPN.SonicServer, entry.VPN.SonicUserName, entry.VPN.SonicRealm) = ("vpn.example", "alice", "realm");
        var editor = Assert.IsType<SonicWallVPNSettingsViewController>(StartedProgram.OnMain(() =>
        {
            var created = ViewControllerFactories.SettingsView.CreateController(new Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors.SonicWallVPNTypeDescriptor());
            created.ConnectionModel = new Client.Scaffolds.ConnectionModel(entry);
            created.LoadConnectionInControls(entry);
            return created;
        }));

        Assert.Equal("vpn.example", StartedProgram.OnMain(() => editor.ConnectionModel.VPN.SonicServer));
        StartedProgram.OnMain(editor.SetToDefault);
        Assert.Equal(("", "", ""), (entry.VPN.SonicServer, entry.VPN.SonicUserName, entry.VPN.SonicRealm));
    }
}
