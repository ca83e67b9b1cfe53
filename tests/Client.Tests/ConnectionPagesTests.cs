using Client.Scaffolds;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Tests;

/// <summary>
/// macOS entry pages brought into the build, opened in the started program as the entry editor opens them
/// (the settings-view factory finds a kind's page by its descriptor); each test reads back what the page wrote.
/// </summary>
public class ConnectionPagesTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void TheJumpDesktopPageStoresTheProtocolAndFollowsItsVncChoice()
    {
        var entry = new Connection { ConnectionType = ConnectionType.JumpDesktop };
        entry.JumpDesktop.Protocol = JumpDesktopProtocol.VNC;
        var page = Assert.IsType<JumpDesktopConnectionSettingsViewController>(Open(new JumpDesktopConnectionTypeDescriptor(), entry));
        Assert.True(page.VncSelected);

        StartedProgram.OnMain(() => page.ConnectionModel.JumpDesktop.JumpDesktopProtocolValue = JumpDesktopProtocolValue.Values
            .ToManagedArray<EnumValueModel>().Single(v => v.Value == (int)JumpDesktopProtocol.RDP));

        Assert.False(page.VncSelected);
        Assert.Equal(JumpDesktopProtocol.RDP, entry.JumpDesktop.Protocol);
        Assert.False(StartedProgram.OnMain(page.OnBeforeOKClick));
    }

    [Fact]
    public void TheLogMeInPageMarksSafariWhenItIsChosen()
    {
        var entry = new Connection { ConnectionType = ConnectionType.LogMeIn };
        var page = Assert.IsType<LogMeInConnectionSettingsViewController>(Open(new LogMeInConnectionTypeDescriptor(), entry));

        StartedProgram.OnMain(() => page.ConnectionModel.LogMeIn.WebBrowserValue = page.ConnectionModel.LogMeIn.WebBrowsers
            .ToManagedArray<EnumValueModel>().Single(v => v.Value == (int)WebBrowserApplication.Safari));

        Assert.True(page.ConnectionModel.LogMeIn.IsSafariBrowser);
        Assert.Equal(WebBrowserApplication.Safari, entry.LogMeIn.WebBrowserApplication);
    }

    [Fact]
    public void TheIloPageTurnsTheLoginOffWhenTheEntryTakesNoCredentialsOfItsOwn()
    {
        var entry = new Connection { ConnectionType = ConnectionType.ILO };
        var page = Assert.IsType<ILOWebConnectionSettingsViewController>(Open(new ILOConnectionTypeDescriptor(), entry));
        StartedProgram.OnMain(() => page.LoginEnabled = true);

        StartedProgram.OnMain(() => page.ConnectionModel.CredentialSourceMode = CredentialSourceMode.None);

        Assert.False(page.LoginEnabled);
    }

    [Fact]
    public void TheSshTerminalPageKeepsItsCommandsAndClearsTheUnusedGateway()
    {
        var entry = new Connection { ConnectionType = ConnectionType.SSHShell };
        (entry.Terminal.Host, entry.Terminal.AfterConnectMacros) = ("", ["uptime"]);
        (entry.Terminal.UseSSHGateway, entry.Terminal.SSHGatewayHost, entry.Terminal.SSHGatewayUsername) = (false, "gw.example", "jump");
        var page = Assert.IsType<SshTerminalConnectionSettingsViewController>(Open(new NativeSshShellConnectionTypeDescriptor(), entry));
        Assert.False(StartedProgram.OnMain(page.OnBeforeOKClick));

        StartedProgram.OnMain(() => page.ConnectionModel.Terminal.Host = "srv.example");

        Assert.True(StartedProgram.OnMain(page.OnBeforeOKClick));
        Assert.Equal(["uptime"], entry.Terminal.AfterConnectMacros);
        Assert.Equal(("", ""), (entry.Terminal.SSHGatewayHost, entry.Terminal.SSHGatewayUsername));
    }

    [Fact]
    public void TheSshTerminalPageTurnsTheLoginOffWhenTheCredentialSourceChanges()
    {
        var entry = new Connection { ConnectionType = ConnectionType.SSHShell };
        var page = Assert.IsType<SshTerminalConnectionSettingsViewController>(Open(new NativeSshShellConnectionTypeDescriptor(), entry));
        Assert.True(LoginEnabled(page));

        StartedProgram.OnMain(() => page.ConnectionModel.CredentialSourceMode = CredentialSourceMode.None);

        Assert.False(LoginEnabled(page));
    }

    [Fact]
    public void TheWebDavPageTurnsTheLoginOffWhenTheCredentialSourceChanges()
    {
        var entry = new Connection { ConnectionType = ConnectionType.WebDav };
        var page = Assert.IsType<WebDavConnectionSettingsViewController>(Open(new WebDavConnectionTypeDescriptor(), entry));
        Assert.True(LoginEnabled(page));

        StartedProgram.OnMain(() => page.ConnectionModel.CredentialSourceMode = CredentialSourceMode.None);

        Assert.False(LoginEnabled(page));
    }

    [Fact]
    public void TheSshTunnelPageHidesThePortFieldsOfAStoredDynamicForward()
    {
        var entry = new Connection { ConnectionType = ConnectionType.SSHTunnel };
        (entry.Terminal.Host, entry.Terminal.PortForwards) = ("ssh.example", [new PortForward("localhost", 1080, string.Empty, 0, PortForwardMode.Dynamic, string.Empty)]);

        var page = Assert.IsType<SshTerminalTunnelConnectionSettingsViewController>(Open(new NativeSshTunnelConnectionTypeDescriptor(), entry));

        Assert.True(page.IsDynamic);
    }

    [Fact]
    public void TheRdpGeneralTabLetsABatchEditTheLogonOnlyInTheLoginCredentialMode()
    {
        var entry = new Connection { ConnectionType = ConnectionType.RDPConfigured };
        var tab = StartedProgram.OnMain(() =>
        {
            var created = new RemoteDesktopConnectionGeneralTabViewController(new RDPConnectionTypeDescriptor()) { BatchEdit = true };
            created.ConnectionModel = new ConnectionModel(entry);
            created.LoadConnectionInControls(entry);
            _ = created.View;
            return created;
        });
        StartedProgram.OnMain(() => tab.EditLogonInBatch = true);
        Assert.True(tab.LoginEnabled);

        StartedProgram.OnMain(() => (tab.EditLogonInBatch, tab.ConnectionModel.CredentialSourceMode) = (false, CredentialSourceMode.None));
        StartedProgram.OnMain(() => tab.EditLogonInBatch = true);

        Assert.False(tab.LoginEnabled);
    }

    [Fact]
    public void ThePortForwardPageWantsAForwardAndDropsAPasswordAskedEachTime()
    {
        var entry = new Connection { ConnectionType = ConnectionType.PortForward };
        (entry.Terminal.Host, entry.Terminal.PortForwards) = ("srv.example", []);
        var page = Assert.IsType<PortForwardConnectionSettingsViewController>(Open(new NativePortForwardConnectionTypeDescriptor(), entry));
        Assert.False(StartedProgram.OnMain(page.OnBeforeOKClick));

        entry.Terminal.PortForwards = [new PortForward()];
        StartedProgram.OnMain(() => (page.ConnectionModel.Terminal.Password, page.ConnectionModel.Terminal.AlwaysAskForPassword) = ("secret", true));

        Assert.True(StartedProgram.OnMain(page.OnBeforeOKClick));
        Assert.Equal("", entry.Terminal.Password);
    }

    [Fact]
    public void TheActiveDirectorySyncPageWritesWhichFieldsItSynchronizes()
    {
        var entry = new Connection { ConnectionType = ConnectionType.Sync };
        var page = Assert.IsType<SyncActiveDirectoryConnectionSettingsViewController>(Open(new ActiveDirectorySyncDescriptor(), entry));

        Assert.True(StartedProgram.OnMain(page.OnBeforeOKClick));

        Assert.Equal([ADSyncFieldName.SessionName, ADSyncFieldName.SessionHost, ADSyncFieldName.SessionGroup, ADSyncFieldName.SessionDescription],
            entry.Sync.ADFields.Select(f => f.Field));
    }

    [Fact]
    public void TheWaykPageTurnsTheCentralServerIntoTheLocalOneOnOk()
    {
        var entry = new Connection { ConnectionType = ConnectionType.Wayk };
        (entry.Wayk.WaykDenSource, entry.Wayk.UseWaykDen, entry.Wayk.DenAddress) = (WaykDenSource.CentralDen, true, "den.example");
        var page = Assert.IsType<WaykConnectionSettingsViewController>(Open(new WaykConnectionTypeDescriptor(), entry));

        Assert.True(StartedProgram.OnMain(page.OnBeforeOKClick));

        Assert.Equal((false, "localhost"), (entry.Wayk.UseWaykDen, entry.Wayk.DenAddress));
    }

    [Fact]
    public void TheHtmlEditorPageWritesTheEditedTextIntoAnExistingEntry()
    {
        var entry = new Connection { ConnectionType = ConnectionType.Document };
        entry.Document.DocumentType = DocumentConnectionType.HtmlEditor;
        var page = Assert.IsType<HtmlEditorDocumentSettingsViewController>(Open(new HtmlEditorDocumentTypeDescriptor(), entry));
        StartedProgram.OnMain(() => (page.ConnectionEditMode, page.Text) = (ConnectionEditMode.Edit, "<p>Notes</p>"));

        Assert.True(StartedProgram.OnMain(page.OnBeforeOKClick));
        Assert.Equal("<p>Notes</p>", System.Text.Encoding.UTF8.GetString(entry.Document.Data ?? []));
    }

    /// <summary>The GoToAssist page in Filtered mode shows its computer picker; a mode cleared to none falls back to
    /// Classic and hides it.</summary>
    [Fact]
    public void TheGoToAssistPageHidesTheComputerPickerWhenTheModeFallsBackToClassic()
    {
        var entry = new Connection { ConnectionType = ConnectionType.GoToAssist };
        var page = Assert.IsType<GoToAssistConnectionSettingsViewController>(Open(new GoToAssistConnectionTypeDescriptor(), entry));
        StartedProgram.OnMain(() => page.Mode = page.AvailableModes.ToManagedArray<EnumValueModel>().Single(v => v.Value == (int)GoToAssistOpenSessionModes.Filtered));
        Assert.True(page.ShowComputerSelection);

        StartedProgram.OnMain(() => page.Mode = null);

        Assert.Equal((GoToAssistOpenSessionModes.Classic, false), (page.ConnectionModel.GoToAssist.OpenSessionMode, page.ShowComputerSelection));
    }

    static bool LoginEnabled(NSObject page) => StartedProgram.OnMain(() => ((NSNumber)page.ValueForKey(new NSString("loginEnabled"))).BoolValue);

    static BaseSettingsViewController Open(object descriptor, Connection entry) => StartedProgram.OnMain(() =>
    {
        var created = ViewControllerFactories.SettingsView.CreateController(descriptor);
        created.ConnectionModel = new ConnectionModel(entry);
        created.LoadConnectionInControls(entry);
        _ = created.View;
        return created;
    });
}
