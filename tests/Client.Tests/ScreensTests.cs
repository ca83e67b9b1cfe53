using System.Reflection;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client.Tests;

/// <summary>
/// 021's macOS screens that the program opens through its UIService, in the started program: each test runs the step
/// that opens the screen, acts as the user while its dialog is key and reads back what the screen handed on.
/// </summary>
public class ScreensTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void TheCyberArkHostPickerHandsOnTheTypedHost()
    {
        var selectHost = typeof(CyberArkDashboardManager).GetMethod("SelectHost", BindingFlags.Static | BindingFlags.NonPublic)!;
        var (host, connection) = WhileTheDialogShows<SelectCyberArkHostViewController, (string, Daldevel.RemoteDesktopManager.Business.Connection)>(
            (dialog, picker) =>
            {
                var combo = (NSComboBox)typeof(SelectCyberArkHostViewController).GetProperty("hostComboBox", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(picker)!;
                combo.StringValue = "server7.example";
                Press(dialog, "butDefaultOK_Click");
            },
            () => ((string, Daldevel.RemoteDesktopManager.Business.Connection))selectHost.Invoke(null, new object[] { null, new[] { "server7.example" }, false })!);

        Assert.Equal(("server7.example", null), (host, connection));
    }

    [Fact]
    public void TheOffBoardingPromptHandsOnTheVaultTheUsersEntriesMoveTo()
    {
        var result = WhileTheDialogShows<OffBoardingViewController, Daldevel.RemoteDesktopManager.Services.IOffboardingResult>(
            (dialog, prompt) =>
            {
                prompt.VaultName = "Bob's entries";
                Press(dialog, "butDefaultOK_Click");
            },
            () => StartedProgram.OnMain(() => Kernel.UIService.ShowOffBoardingPrompt(new Daldevel.RemoteDesktopManager.Business.Entities.UserEntity(), true)));

        Assert.Equal((false, true, "Bob's entries"), (result.Canceled, result.TransferVault, result.VaultName));
    }

    [Fact]
    public void TheCyberArkDashboardEditorWritesIntoTheEntryAndStopsAtTheLicenceCheck()
    {
        var (editor, entry) = EditorFor<CyberArkDashboardConnectionSettingsViewController>(new Daldevel.RemoteDesktopManager.Business.CyberArkDashboardConnectionTypeDescriptor(), ConnectionType.CyberArkDashboard);

        StartedProgram.OnMain(() => editor.ConnectionModel.CyberArkDashboard.Host = "https://pvwa.example");

        Assert.Equal("https://pvwa.example", entry.CyberArkDashboard.Host);
        Assert.False(StartedProgram.OnMain(editor.OnBeforeOKClick));
    }

    [Fact]
    public void TheActiveDirectoryConsoleEditorWritesTheTypedHostIntoTheEntry()
    {
        var (editor, entry) = EditorFor<ActiveDirectoryConsoleConnectionSettingsViewController>(new Daldevel.RemoteDesktopManager.Business.ActiveDirectoryConsoleConnectionTypeDescriptor(), ConnectionType.ActiveDirectoryConsole);

        StartedProgram.OnMain(() => editor.ConnectionModel.ActiveDirectoryConsole.Host = "dc1.example");

        Assert.Equal("dc1.example", entry.ActiveDirectoryConsole.Host);
    }

    [Fact]
    public void TheAzureBastionVpnEditorSavesNoProxyEndpointForTheNativeProxy()
    {
        var (editor, _) = EditorFor<Daldevel.RemoteDesktopManager.AzureBastionSettingsViewController>(new Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors.AzureBastionVPNTypeDescriptor(), ConnectionType.RDPConfigured, loadView: false);
        var saved = new Daldevel.RemoteDesktopManager.Business.Connection();
        StartedProgram.OnMain(() =>
        {
            var bastion = editor.ConnectionModel.AzureBastion;
            (bastion.ProxyHost, bastion.ProxyHostPort) = ("proxy.example", 3128);
            bastion.SelectedProxyType = bastion.AvailableProxyType.ToManagedArray<Client.Scaffolds.EnumValueModel>().Single(m => m.Value == (int)AzureBastionProxyType.Native);
            editor.SaveConnectionFromControls(saved);
        });

        Assert.Equal((AzureBastionProxyType.Native, "", 22), (saved.AzureBastion.ProxyType, saved.AzureBastion.ProxyHost, saved.AzureBastion.ProxyHostPort));
    }

    /// <summary>
    /// The settings page the entry editor's factory finds for the kind, over a new entry of it, with its view loaded
    /// (not for a page whose nested pages get their model through bindings, which the stand-in doesn't carry).
    /// </summary>
    static (TEditor, Daldevel.RemoteDesktopManager.Business.Connection) EditorFor<TEditor>(object descriptor, ConnectionType kind, bool loadView = true) where TEditor : BaseSettingsViewController
    {
        var entry = new Daldevel.RemoteDesktopManager.Business.Connection { ConnectionType = kind };
        var editor = StartedProgram.OnMain(() =>
        {
            var created = ViewControllerFactories.SettingsView.CreateController(descriptor);
            created.ConnectionModel = new Client.Scaffolds.ConnectionModel(entry);
            created.LoadConnectionInControls(entry);
            _ = loadView ? created.View : null;
            return created;
        });
        return (Assert.IsType<TEditor>(editor), entry);
    }

    /// <summary>Runs action; when a dialog holding a TScreen becomes key, user acts on it.</summary>
    static TResult WhileTheDialogShows<TScreen, TResult>(Action<DialogWindowController, TScreen> user, Func<TResult> action)
    {
        var shown = false;
        var observer = NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.DidBecomeKeyNotification, notification =>
        {
            if ((notification.Object as NSWindow)?.WindowController is DialogWindowController { ContentController: TScreen screen } dialog)
            {
                shown = true;
                user(dialog, screen);
            }
        });
        try
        {
            var result = action();
            Assert.True(shown);
            return result;
        }
        finally
        {
            NSNotificationCenter.DefaultCenter.RemoveObserver(observer);
        }
    }

    static void Press(DialogWindowController dialog, string button) =>
        typeof(DialogWindowController).GetMethod(button, BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(dialog, new object[] { null });
}
