using System.Reflection;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Client.Tests;

/// <summary>
/// 021's macOS pages and dialogs brought in (VPN and PowerShell pages, the vault access request, the vault's single
/// sign-on), opened as the program opens them (the settings-view factory by descriptor, UIService), in the started
/// program, and three of 024's dialogs (the alternate host picker and the offline changes dialog from UIService, the
/// Pleasant account dialog run as a sheet); each test reads back what the screen saved or answered.
/// </summary>
public class VpnPamAndAccountDialogsTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void TheVaultAccessRequestDialogAnswersARequestWithTheTypedMessage()
    {
        var vault = new RepositoryEntity { ID = Guid.NewGuid(), Name = "Servers" };
        var request = WhileShown<RepositoryAccessRequestViewController, RepositoryAccessRequestEntity>((dialog, page) =>
        {
            page.SetValueForKey(new NSString("let me in"), new NSString("message"));
            Press(dialog, "butDefaultOK_Click");
        }, () => StartedProgram.OnMain(() => Kernel.UIService.ShowRepositoryAccessRequest(vault, RepositoryAccessRequestType.VaultAccess)));

        Assert.Equal(("Servers", vault.ID.ToString(), "let me in", AccessRequestStatus.Sent), (request.VaultName, request.RepositoryID, request.RequestMessage, request.Status));
    }

    [Fact]
    public void TheSecretServerSingleSignOnAnswersTheAccessTokenTheLoginPagePosts()
    {
        var token = WhileShown<SecretServerSSOLoginViewController, string>((_, page) =>
        {
            // what the login page's script posts to the web view's "scriptListener" handler
            var handler = (WebKit.IWKScriptMessageHandler)Activator.CreateInstance(typeof(SecretServerSSOLoginViewController).GetNestedType("ScriptMessageHandler", BindingFlags.NonPublic)!, page)!;
            handler.DidReceiveScriptMessage(null, new WebKit.WKScriptMessage { Body = new NSString("access1:refresh1:3600") });
        }, () => StartedProgram.OnMain(() => Kernel.UIService.ShowSecretServerSSOLogin(new Uri("https://127.0.0.1/SecretServer"))));

        Assert.Equal("access1", token);
    }

    // A page of the sign-on that shows text and may have set window.token.
    class SsoPage(string token) : WebKit.WKWebView
    {
        public override void EvaluateJavaScript(string javascript, Action<NSObject, NSError> completionHandler) =>
            completionHandler(javascript.Contains("window.token") ? (token == null ? null : new NSString(token)) : new NSString("Sign in"), null);
    }

    [Fact]
    public void TheKeeperSingleSignOnTakesTheTokenThePageSetsNotItsText()
    {
        var page = StartedProgram.OnMain(() => new KeeperSSOLoginViewController("https://127.0.0.1/sso"));

        StartedProgram.OnMain(() => page.DidFinishNavigation(new SsoPage(null), null));
        Assert.Null(page.Token);

        StartedProgram.OnMain(() => page.DidFinishNavigation(new SsoPage("sso-token"), null));
        Assert.Equal("sso-token", page.Token);
    }

    [Fact]
    public void TheTailscalePageSavesTheParametersItLoaded()
    {
        var entry = new Connection { ConnectionType = ConnectionType.VPN };
        entry.VPN.TailscaleAdditionalParameter = "--accept-routes";
        var page = Assert.IsType<TailscaleVPNSettingsViewController>(Open(new TailscaleVPNTypeDescriptor(), entry));
        var saved = new Connection { ConnectionType = ConnectionType.VPN };

        StartedProgram.OnMain(() => page.SaveConnectionFromControls(saved));

        Assert.Equal("--accept-routes", saved.VPN.TailscaleAdditionalParameter);
    }

    [Fact]
    public void ThePowerShellLocalPageRefusesAnEmptyEmbeddedScriptAndKeepsACommand()
    {
        var entry = new Connection { ConnectionType = ConnectionType.SessionTool };
        entry.PowerShell.Command = "Get-Date";
        var page = Assert.IsType<PowerShellLocalConnectionSettingsViewController>(Open(new PowerShellLocalSessionToolConnectionTypeDescriptor(), entry));
        Assert.True(StartedProgram.OnMain(page.OnBeforeOKClick));
        Assert.False(entry.PowerShell.IsEmbeddedScript);

        var refused = StartedProgram.OnMain(() =>
        {
            var choices = ((NSArray)page.ValueForKey(new NSString("availableCommandScripts"))).ToManagedArray<Client.Scaffolds.EnumValueModel>();
            page.SetValueForKey(choices.Single(c => c.Value == (int)CommandScript.Embedded), new NSString("commandScript"));
            return !page.OnBeforeOKClick();
        });
        Assert.True(refused);
    }

    [Fact]
    public void TheRdpGatewayVpnPageResetsTheGatewayItEdits()
    {
        var entry = new Connection { ConnectionType = ConnectionType.RDPConfigured };
        (entry.RDP.GatewayHostname, entry.RDP.GatewayUserName) = ("gw.example", "alice");
        var page = Assert.IsType<RDPGatewayVPNSettingsViewController>(Open(new RDPGatewayVPNTypeDescriptor(), entry));

        StartedProgram.OnMain(page.SetToDefault);

        Assert.Equal(("", ""), (entry.RDP.GatewayHostname ?? "", entry.RDP.GatewayUserName ?? ""));
    }

    [Fact]
    public void TheVpnLinkPageSavesTheLinkedEntriesAndClearsThem()
    {
        var entry = new Connection { ConnectionType = ConnectionType.VPN };
        (entry.VPN.VPNLinkMacID, entry.VPN.VPNLinkWindowsID) = ("mac-vpn", "windows-vpn");
        var page = Assert.IsType<VPNLinkVPNSettingsViewController>(Open(new VPNLinkTypeDescriptor(), entry));
        var saved = new Connection { ConnectionType = ConnectionType.VPN };

        StartedProgram.OnMain(() => page.SaveConnectionFromControls(saved));
        Assert.Equal(("mac-vpn", "windows-vpn"), (saved.VPN.VPNLinkMacID, saved.VPN.VPNLinkWindowsID));

        StartedProgram.OnMain(page.SetToDefault);
        Assert.Equal(("", ""), (entry.VPN.VPNLinkMacID, entry.VPN.VPNLinkWindowsID));
    }

    [Fact]
    public void TheActiveDirectoryPamProviderPageWantsADomainControllerWithAGateway()
    {
        var entry = new Connection { ConnectionType = ConnectionType.PAMProvider };
        (entry.PAMProvider.DomainName, entry.PAMProvider.DaldevelGatewayID) = ("corp.example", Guid.NewGuid().ToString());
        var page = Assert.IsType<ActiveDirectoryPamProviderConnectionSettingsViewController>(Open(new ActiveDirectoryPamProviderTypeDescriptor(), entry, loadView: false));

        Assert.False(StartedProgram.OnMain(page.OnBeforeOKClick));
        entry.PAMProvider.DomainController = "dc1.corp.example";
        Assert.True(StartedProgram.OnMain(page.OnBeforeOKClick));
    }

    [Fact]
    public void ThePamAccountLifecycleSectionWritesBackThePolicyItLoaded()
    {
        var entry = new Connection { ConnectionType = ConnectionType.PAMProvider };
        (entry.PAMProvider.AccountLifecyclePolicy.PolicyMode, entry.PAMProvider.AccountLifecyclePolicy.PolicyID) = (Daldevel.Server.Managers.Pam.Enums.AccountLifecyclePolicyMode.Custom, "policy-7");
        var descriptor = new AnyIdentityPamProviderTypeDescriptor(new Daldevel.Server.Models.Shared.Pam.PamProviderTemplateSummary { Id = Guid.NewGuid(), Name = "Linux" });
        var section = Assert.IsType<PamAccountLifecyclePolicySectionViewController>(Open(descriptor, entry));
        entry.PAMProvider.AccountLifecyclePolicy = new PamAccountLifecyclePolicyInfo();

        Assert.True(StartedProgram.OnMain(section.OnBeforeOKClick));

        Assert.Equal((Daldevel.Server.Managers.Pam.Enums.AccountLifecyclePolicyMode.Custom, "policy-7"), (entry.PAMProvider.AccountLifecyclePolicy.PolicyMode, entry.PAMProvider.AccountLifecyclePolicy.PolicyID));
    }

    /// <summary>The alternate host picker closed with OK while no row is selected answers no host, as a cancel does.</summary>
    [Fact]
    public void TheAlternateHostPickerAnswersNoHostWhenOkIsPressedWithNoRowSelected()
    {
        var host = WhileShown<SelectFromListViewController, string>((dialog, _) => Press(dialog, "butDefaultOK_Click"),
            () => StartedProgram.OnMain(() => Kernel.UIService.ShowSelectFromAlternateHostList(new[] { "host1", "host2" }, false)));

        Assert.Equal(string.Empty, host);
    }

    /// <summary>The offline changes dialog offered with Go Offline shows that button; pressing it answers false.</summary>
    [Fact]
    public void TheOfflineChangesDialogShowsItsGoOfflineButton()
    {
        (bool hidden, string title) cancel = default;
        var synced = WhileShown<SyncOfflineChangesViewController, bool>((dialog, _) =>
        {
            cancel = (dialog.CancelButton.Hidden, dialog.CancelButton.Title);
            Press(dialog, "butDefaultCancel_Click");
        }, () => StartedProgram.OnMain(() => Kernel.UIService.ShowSyncOfflineChanges(new List<OfflineChange>(), true)));

        Assert.Equal((false, UIResources.butGoOffline), cancel);
        Assert.False(synced);
    }

    /// <summary>The Pleasant account dialog for an entry with no user name enables OK once the user name is typed.</summary>
    [Fact]
    public void ThePleasantAccountDialogAllowsOkOnceTheMissingUserNameIsTyped()
    {
        var connection = new CredentialsConnection { PleasantPasswordServerWebUrl = "https://vault.example", PleasantPasswordServerPassword = "secret" };
        bool? before = null, after = null;
        WhileShown<PleasantPasswordServerMyAccountSettingsViewController, System.Windows.Forms.DialogResult>((dialog, page) =>
        {
            before = page.DialogHost.OKButton.Enabled;
            page.CredentialsConnectionModel.PleasantPasswordServerUserName = "alice";
            after = page.DialogHost.OKButton.Enabled;
            Press(dialog, "butDefaultCancel_Click");
        }, () => StartedProgram.OnMain(() => DialogHelper.RunSheetForController(new PleasantPasswordServerMyAccountSettingsViewController(connection))));

        Assert.False(before);
        Assert.True(after);
    }

    static BaseSettingsViewController Open(object descriptor, Connection entry, bool loadView = true) => StartedProgram.OnMain(() =>
    {
        var created = ViewControllerFactories.SettingsView.CreateController(descriptor);
        created.ConnectionModel = new Client.Scaffolds.ConnectionModel(entry);
        created.LoadConnectionInControls(entry);
        _ = loadView ? created.View : null;
        return created;
    });

    static TResult WhileShown<TScreen, TResult>(Action<DialogWindowController, TScreen> user, Func<TResult> action)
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
