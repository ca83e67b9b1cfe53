using System.Reflection;
using Client.Views.Controls;
using Client.Windows;
using Client.Windows.Messages;
using Client.Windows.TwoFactorAuthentication;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using HtmlAgilityPack;

namespace Client.Linux.Tests;

public partial class StartTests
{
    static object Call(object owner, string name, params object[] args) =>
        owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(owner, args);

    /// <summary>
    /// A push sent while the Duo service can't be reached (no transaction comes back) says the Duo check failed, instead
    /// of polling a missing transaction whose empty answer reads as an approval.
    /// </summary>
    [Fact]
    public void ADuoPushTheServiceNeverTookSaysTheCheckFailed()
    {
        Start();
        var info = new TwoFactorInfo { DuoIntegrationKey = "DIKEY", DuoSecretKey = "secret", DuoApiHostname = "api.duo.example" };
        DuoConfigurationWindow dialog = null;
        var response = 0;
        Later(() =>
        {
            dialog = new DuoConfigurationWindow(false, info, TwoFactorUsageMode.DataSource) { AccountName = "alice" };
            dialog.Response += (_, args) => response = (int)args.ResponseId;
            Call(dialog, "LoadData");
        });
        var unreachable = NextDialog<ActionsMessageDialog>();
        gtk.Run(() =>
        {
            unreachable.Respond(Gtk.ResponseType.Ok);
            typeof(DuoConfigurationWindow).GetField("selectedDevice", BindingFlags.Instance | BindingFlags.NonPublic)!
                .SetValue(dialog, new DuoDevice { Device = "phone1", DisplayName = "Phone", Capabilities = ["push"] });
        });

        var errors = WhileCaught(() =>
        {
            Later(() => Call(dialog, "AuthenticateByAsync", DuoCapability.Push));
            SpinWait.SpinUntil(() => gtk.Run(() => Gtk.Window.ListToplevels().OfType<ActionsMessageDialog>().Any(d => d.Visible) || response != 0), TimeSpan.FromSeconds(10));
        });

        Assert.Empty(errors);
        Assert.Equal(0, gtk.Run(() => response));
        var message = NextDialog<ActionsMessageDialog>();
        Assert.Contains(MsgResources.UnableToValidateYourDuo, gtk.Run(() => string.Join(" ", Descendants(message).OfType<Gtk.Label>().Select(l => l.Text))));
        gtk.Run(() => message.Respond(Gtk.ResponseType.Ok));
        gtk.Run(dialog.Destroy);
    }

    /// <summary>Each device of the Duo device chooser has its "use this device" button, shown with its text.</summary>
    [Fact]
    public void EachDuoDeviceRowShowsItsUseThisDeviceButton()
    {
        Start();
        var shown = gtk.Run(() =>
        {
            var dialog = new DuoChooseDeviceWindow([new DuoDevice { DisplayName = "Phone" }, new DuoDevice { DisplayName = "Tablet" }]);
            var shown = Descendants(dialog).OfType<Gtk.Button>()
                .Count(b => b.Visible && Descendants(b).OfType<Gtk.Label>().Any(l => l.Visible && l.Parent.Visible && l.Text == UIResources.butUseThisDevice));
            dialog.Destroy();
            return shown;
        });

        Assert.Equal(2, shown);
    }

    /// <summary>The Yubikey dialog opened without "configure later" still shows its Save button.</summary>
    [Fact]
    public void TheYubikeyDialogShowsSaveWithoutConfigureLater()
    {
        Start();
        var visible = gtk.Run(() =>
        {
            var dialog = new YubikeyFactorWindow();
            var visible = Field<Gtk.Button>(dialog, "butSave").Visible;
            dialog.Destroy();
            return visible;
        });

        Assert.True(visible);
    }

    /// <summary>Discover's input search finds a login page's user name and password inputs.</summary>
    [Fact]
    public void DiscoverFindsTheInputsOfALoginPage()
    {
        var document = new HtmlDocument();
        document.LoadHtml("<html><body><form id=\"login\"><input type=\"text\" id=\"user\"/><input type=\"password\" id=\"pass\"/></form></body></html>");
        var discover = typeof(WebAdvancedSettingsWindow).GetNestedType("HtmlDiscover", BindingFlags.NonPublic)!;

        var inputs = (HtmlNode[])discover.GetMethod("ExtractInputs")!.Invoke(null, [document, false]);

        Assert.Equal(["user", "pass"], inputs.Select(i => i.Id));
    }

    /// <summary>The agent wait window hidden after it was shown stops its progress timer.</summary>
    [Fact]
    public void TheAgentWaitWindowStopsItsTimerWhenHidden()
    {
        Start();
        var running = gtk.Run(() =>
        {
            var window = new WaitingForAgentWindow();
            window.Show();
            window.Hide();
            var running = Field<System.Timers.Timer>(window, "progressTimer").Enabled;
            window.Destroy();
            return running;
        });

        Assert.False(running);
    }

    /// <summary>The security questions' answer fields are tied to the entry they belong to.</summary>
    [Fact]
    public void TheSecurityAnswerFieldsAreTiedToTheirEntry()
    {
        Start();
        var entry = new Connection { Name = "Bank", ConnectionType = ConnectionType.DataEntry };
        var touched = gtk.Run(() =>
        {
            var dialog = new WebDataEntrySecurityQuestionsWindow(entry);
            var touched = Field<Connection>(Field<PasswordEntry>(dialog, "txtAnswer1"), "touchConnection");
            dialog.Destroy();
            return touched;
        });

        Assert.Same(entry, touched);
    }
}
