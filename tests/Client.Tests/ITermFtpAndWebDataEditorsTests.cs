using AppKit;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Tests;

/// <summary>
/// The iTerm, FTP and web data entry editors, opened in the started program as the entry editor opens them (the
/// settings-view factory finds each by its descriptor); each test reads back what the editor wrote into the entry.
/// </summary>
public class ITermFtpAndWebDataEditorsTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void TheITermEditorSavesWhatItsTabsShow()
    {
        var entry = new Connection { ConnectionType = ConnectionType.ITerm };
        entry.ITerm.PortForwardings = ["L:8080:localhost:80"];
        var editor = Assert.IsType<ITermConnectionSettingsViewController>(Open(new ITermConnectionTypeDescriptor(), entry));

        // The user, on the General and Display tabs: picks SSH, types the user name and a font size.
        StartedProgram.OnMain(() =>
        {
            var tabs = editor.View.Subviews.OfType<NSTabView>().Single();
            NSView Tab(string label) => tabs.Items.Single(i => i.Label == label).View.Subviews[0];
            ((NSPopUpButton)Tab("gbGeneral").Subviews[1]).SelectItem(nameof(ITermProtocolType.SSH));
            ((NSTextField)Tab("gbGeneral").Subviews[3]).StringValue = "admin";
            ((NSTextField)Tab("gbDisplay").Subviews[3]).StringValue = "14";
        });

        Assert.True(StartedProgram.OnMain(editor.OnBeforeOKClick));
        Assert.Equal((ITermProtocolType.SSH, "admin", 14, "Monaco"), (entry.ITerm.ProtocolType, entry.ITerm.UserName, entry.ITerm.FontSize, entry.ITerm.FontName));
        Assert.Single(entry.ITerm.PortForwardings);
    }

    [Fact]
    public void TheFtpEditorWantsAHostAndTurnsAWebApplicationIntoFileTransfer()
    {
        var entry = new Connection { ConnectionType = ConnectionType.FTP, SubMode = FtpConnectionTypeDescriptor.SubModeApplicationIndex };
        entry.Ftp.Application = FtpApplication.WebInBrowser;
        var editor = Assert.IsType<FtpConnectionSettingsViewController>(Open(new FtpConnectionTypeDescriptor(), entry));
        Assert.Equal(FtpApplication.FileTransferProtocol, entry.Ftp.Application);
        Assert.False(StartedProgram.OnMain(editor.OnBeforeOKClick));

        StartedProgram.OnMain(() => editor.ConnectionModel.FTP.Host = "ftp.example");

        Assert.True(StartedProgram.OnMain(editor.OnBeforeOKClick));
        Assert.Equal("ftp.example", entry.Ftp.Host);
    }

    [Fact]
    public void TheWebDataEntryPageSavesTheCredentialsTypedInItsSelector()
    {
        var entry = new Connection { ConnectionType = ConnectionType.DataEntry };
        entry.DataEntry.ConnectionTypeInfos = [new DataEntryConnectionTypeInfo(DataEntryConnectionType.OnePasswordGeneric, null)];
        (entry.DataEntry.WebUserName, entry.DataEntry.WebPassword) = ("old", "secret");
        var page = Assert.IsType<WebDataEntrySettingsViewController>(Open(new DataEntryWebConnectionTypeDescriptor(), entry));
        var selector = StartedProgram.OnMain(() => (CredentialSelector)typeof(WebDataEntrySettingsViewController)
            .GetProperty("credentialSelector", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(page));
        Assert.Equal("old", selector.Credentials.Username);

        StartedProgram.OnMain(() => selector.Credentials.Username = "new");

        Assert.True(StartedProgram.OnMain(page.OnBeforeOKClick));
        Assert.Equal(("new", "secret", ""), (entry.DataEntry.WebUserName, entry.DataEntry.WebPassword, entry.DataEntry.CredentialConnectionID));
    }

    static BaseSettingsViewController Open(object descriptor, Connection entry) => StartedProgram.OnMain(() =>
    {
        var created = ViewControllerFactories.SettingsView.CreateController(descriptor);
        created.ConnectionModel = new ConnectionModel(entry);
        created.LoadConnectionInControls(entry);
        _ = created.View;
        return created;
    });
}
