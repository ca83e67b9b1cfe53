using System.Net;
using System.Reflection;
using System.Text;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.WaykDen;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Scaffolds;

namespace Client.Tests;

/// <summary>
/// Wayk Den entries from the started program: the dashboard connector opens the machine list of a small Wayk
/// Den server on 127.0.0.1 (it exchanges the entry's stored refresh token for an access token, then lists machines and
/// groups with it), and the entry's page clears a validation; and a Google Drive entry's explorer.
/// </summary>
public class WaykDenAndGoogleDriveTests : IClassFixture<StartedProgram>
{
    [Fact]
    public async Task AWaykDenEntryListsTheServersMachinesUnderTheirGroup()
    {
        using var den = new Den();
        var connection = new Connection { ConnectionType = ConnectionType.WaykDen, Name = "Den", OpenEmbedded = true };
        connection.WaykDen.Host = den.Url;
        new TokenStore(connection.ID).Store("refresh-1");
        var connector = Kernel.ConnectionTypeService.FindConnector(connection.ConnectionType, connection.ConnectionSubType).CreateConnector(connection, OpenConnectionMode.Default);

        var result = Assert.IsType<EmbeddedConnectionResult>(StartedProgram.OnMain(() => connector.Connect(connection, OpenConnectionMode.Default, null)));
        var view = Assert.IsType<EmbeddedWaykDenViewController>(Assert.IsAssignableFrom<IFormConnectionContainer>(result.EmbeddedContainer).EmbeddedView);
        var tree = (AppKit.NSTreeController)typeof(EmbeddedWaykDenViewController).GetProperty("tcMachinesTree", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(view);
        for (int i = 0; i < 100 && (tree.Content as Foundation.NSMutableArray)?.Count != 1; i++)
        {
            await Task.Delay(100);
        }

        var groups = Assert.IsType<Foundation.NSMutableArray>(tree.Content);
        Assert.Equal(1u, (uint)groups.Count);
        var group = groups.GetItem<Foundation.NSObject>(0);
        Assert.Equal(("Lab", "1"), (group.ValueForKey(new Foundation.NSString("name")).ToString(), group.ValueForKey(new Foundation.NSString("count")).ToString()));
        Assert.Equal("refresh-2", new TokenStore(connection.ID).Get());
        StartedProgram.OnMain(view.Close);
    }

    [Fact]
    public void TheWaykDenPageClearsAValidationAndRefusesAHostThatIsNoWebAddress()
    {
        var entry = new Connection { ConnectionType = ConnectionType.WaykDen };
        entry.WaykDen.Host = "https://den.example";
        new TokenStore(entry.ID).Store("refresh-1");
        var page = Assert.IsType<WaykDenConnectionSettingsViewController>(StartedProgram.OnMain(() =>
        {
            var created = ViewControllerFactories.SettingsView.CreateController(new WaykDenConnectionTypeDescriptor());
            created.ConnectionModel = new ConnectionModel(entry);
            created.LoadConnectionInControls(entry);
            _ = created.View;
            return created;
        }));
        string Title() => (string)typeof(WaykDenConnectionSettingsViewController).GetProperty("ButtonTitle", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(page);
        Assert.Equal(UIResources.butClearValidation, Title());

        StartedProgram.OnMain(() => typeof(WaykDenConnectionSettingsViewController).GetMethod("ButtonAccount_Activated", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(page, [null, EventArgs.Empty]));

        Assert.Equal((UIResources.butValidateWithWaykDen, null), (Title(), new TokenStore(entry.ID).Get()));
        entry.WaykDen.Host = "ftp://den.example";
        Assert.False(StartedProgram.OnMain(page.OnBeforeOKClick));
    }

    /// <summary>The Google Drive explorer is built (its nib's outlets wired) and, the entry's account not validated (no
    /// refresh token), opens no tab: the Drive client is never asked.</summary>
    [Fact]
    public void AGoogleDriveEntryNotValidatedOpensNoExplorer()
    {
        var connection = new Connection { ConnectionType = ConnectionType.GoogleDrive, Name = "Drive", OpenEmbedded = true };
        var connector = Kernel.ConnectionTypeService.FindConnector(connection.ConnectionType, connection.ConnectionSubType).CreateConnector(connection, OpenConnectionMode.Default);

        Assert.IsType<EmbeddedGoogleDriveConnector>(connector);
        Assert.Null(StartedProgram.OnMain(() => connector.Connect(connection, OpenConnectionMode.Default, null)));
    }

    /// <summary>A Wayk Den server: one refresh token, one group holding one machine; lists only with its access token.</summary>
    sealed class Den : IDisposable
    {
        readonly HttpListener listener = new();

        public Den()
        {
            int port = new Random().Next(20000, 60000);
            Url = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(Url);
            listener.Start();
            _ = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    bool signedIn = context.Request.Headers["Authorization"] == "Bearer access-1";
                    string group = "11111111-1111-1111-1111-111111111111";
                    string reply = context.Request.Url!.AbsolutePath switch
                    {
                        "/auth/token" when body.Contains("refresh_token=refresh-1") => """{"access_token":"access-1","refresh_token":"refresh-2"}""",
                        "/machine-groups" when signedIn => $$"""[{"id":"{{group}}","name":"Lab"}]""",
                        "/servers" when signedIn => $$"""[{"id":"{{Guid.NewGuid()}}","machineName":"lab-01","userAgent":"Wayk Bastion/3.1 (Linux; 6.1)","denId":"123","groupId":"{{group}}","connectionState":"Connected","lastSeen":"2026-01-01T00:00:00Z"}]""",
                        _ => null,
                    };
                    context.Response.StatusCode = reply == null ? 401 : 200;
                    context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(reply ?? ""));
                    context.Response.Close();
                }
            });
        }

        public string Url { get; }

        public void Dispose() => listener.Close();
    }
}
