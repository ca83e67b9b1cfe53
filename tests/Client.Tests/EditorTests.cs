using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Tests;

/// <summary>
/// Per-kind entry editors in the started program: the settings-view factory finds the editor for the kind, the editor
/// loads an entry, and what is changed in it is written back into the entry.
/// </summary>
public class EditorTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void TheAppleRemoteDesktopEditorsSaveWritesTheTypedHostIntoTheEntry()
    {
        var editor = EditorFor<AppleRemoteDesktopConnectionSettingsViewController>(new AppleRemoteDesktopConnectionTypeDescriptor(), new Connection { ConnectionType = ConnectionType.AppleRemoteDesktop });
        var saved = new Connection { ConnectionType = ConnectionType.AppleRemoteDesktop };

        Assert.True(StartedProgram.OnMain(() =>
        {
            editor.ConnectionModel.VNC.Host = "mac1.example";
            return editor.SaveConnectionFromControls(saved, saved.ConnectionType, null);
        }));

        Assert.Equal("mac1.example", saved.VNC.Host);
    }

    [Fact]
    public void ThePuttyEditorWritesTheTypedHostIntoTheEntry()
    {
        var entry = new Connection { ConnectionType = ConnectionType.Putty };
        var editor = EditorFor<PuttyConnectionSettingsViewController>(new PuttyConnectionTypeDescriptor(), entry);

        StartedProgram.OnMain(() => editor.ConnectionModel.Putty.Host = "shell1.example");

        Assert.Equal(("shell1.example", "shell1.example"), (entry.Putty.Host, editor.DefaultName));
    }

    static TEditor EditorFor<TEditor>(object descriptor, Connection entry) where TEditor : BaseSettingsViewController =>
        Assert.IsType<TEditor>(StartedProgram.OnMain(() =>
        {
            var created = ViewControllerFactories.SettingsView.CreateController(descriptor);
            created.ConnectionModel = new Client.Scaffolds.ConnectionModel(entry);
            created.LoadConnectionInControls(entry);
            return created;
        }));
}
