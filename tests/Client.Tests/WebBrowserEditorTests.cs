using Client.Scaffolds;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Tests;

/// <summary>
/// The web browser entry's editor, as the settings-view factory hands it out for the kind: its general,
/// login and browser-extension tabs edit one model, and the editor's save writes it into the entry.
/// </summary>
public class WebBrowserEditorTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void TheWebBrowserEditorSavesTheChosenBrowserAsTheEntrysSubtype()
    {
        var entry = new Connection { ConnectionType = ConnectionType.WebBrowser, WebBrowserUrl = "https://intranet.example/login" };
        var editor = Assert.IsType<WebBrowserConnectionSettingsViewController>(Open(entry));

        StartedProgram.OnMain(() => editor.ConnectionModel.WebBrowserApplicationValue = editor.ConnectionModel.AvailableWebBrowserApplications
            .ToManagedArray<EnumValueModel>().Single(v => v.Value == (int)WebBrowserApplication.Chrome));

        var saved = new Connection { ConnectionType = ConnectionType.WebBrowser };
        Assert.True(StartedProgram.OnMain(() => editor.OnBeforeOKClick() && editor.SaveConnectionFromControls(saved, saved.ConnectionType, saved.ConnectionSubType)));
        Assert.Equal((WebBrowserApplication.Chrome, "Chrome"), (saved.WebBrowserApplication, saved.ConnectionSubType));
    }

    [Fact]
    public void ANewWebBrowserEntryWithoutAnAddressIsRefused()
    {
        var editor = Open(new Connection { ConnectionType = ConnectionType.WebBrowser });
        StartedProgram.OnMain(() => editor.ConnectionEditMode = ConnectionEditMode.Add);

        Assert.False(StartedProgram.OnMain(editor.OnBeforeOKClick));
    }

    /// <summary>The embedded web page's pager released before it opened its page (a tab closed before its setup): the
    /// release goes through.</summary>
    [Fact]
    public void AWebPagerReleasedBeforeItOpensItsPageIsReleased()
    {
        var entry = new Connection { ConnectionType = ConnectionType.WebBrowser, WebBrowserUrl = "https://intranet.example/login" };
        var pager = StartedProgram.OnMain(() => new EmbeddedWebBrowserPagerViewController(new Daldevel.RemoteDesktopManager.Business.Connectors.Results.EmbeddedConnectionResult(
            entry.ConnectionType, entry, OpenConnectionMode.Default, BusinessSessionRecordingParameters.Get()), entry));

        Assert.True(StartedProgram.OnMain(pager.Release));
    }

    static BaseSettingsViewController Open(Connection entry) => StartedProgram.OnMain(() =>
    {
        var created = ViewControllerFactories.SettingsView.CreateController(new WebBrowserConnectionTypeDescriptor());
        created.ConnectionModel = new ConnectionModel(entry);
        created.LoadConnectionInControls(entry);
        _ = created.View;
        return created;
    });
}
