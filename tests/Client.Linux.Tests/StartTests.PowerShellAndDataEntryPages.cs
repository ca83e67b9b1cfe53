using Client.Utils;
using Client.Views.Connections.ConnectionSettings;
using Client.Views.Controls;
using Client.Windows.ConnectionSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using RunAsCredentialSource = Daldevel.Hub.Interoperability.Common.RunAsCredentialSource;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>Adds a new entry of the kind through the add action's steps and returns its open editor.</summary>
    BaseConnectionSettingsWindow OpenNewEntryEditor(Connection entry)
    {
        Start();
        gtk.Run(() => GLib.Idle.Add(() =>
        {
            entry.RepositoryID = EngineCurrencyManager.CurrentUIEngine.RepositoryID;
            entry.IsPrivate = EngineCurrencyManager.CurrentUIEngine.IsPrivate;
            ActionManager.PrepareAddConnection(window, entry);
            ActionManager.AddConnection(entry, true, true, false);
            return false;
        }));
        return NextDialog<BaseConnectionSettingsWindow>();
    }

    /// <summary>Saves the editor, waits for the entry to be saved as the check says and closes the trial warning.</summary>
    void SaveAndFind(BaseConnectionSettingsWindow editor, Connection entry, Func<Connection, bool> saved)
    {
        gtk.Run(() => Field<Gtk.Button>(editor, "butSave").Click());
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => ConnectionManager.DataSource.Engine.Connections.Any(c => c.ID == entry.ID && saved(c))), TimeSpan.FromSeconds(30)));
        var warning = NextDialog<Client.Windows.Messages.ActionsMessageDialog>();
        gtk.Run(() => warning.Respond(Gtk.ResponseType.Ok));
    }

    /// <summary>
    /// The PowerShell pages (local and remote console) each hold the run-as grid: the page's own field and the run-as
    /// user typed under the Custom source are saved into the entry.
    /// </summary>
    [Theory]
    [InlineData(ConnectionType.PowerShell)]
    [InlineData(ConnectionType.PowerShellRemoteConsole)]
    public void TheEntryEditorSavesAPowerShellPageWithItsRunAsCredentials(ConnectionType kind)
    {
        var entry = new Connection { ConnectionType = kind };
        var editor = OpenNewEntryEditor(entry);
        gtk.Run(() =>
        {
            Field<Gtk.Entry>(Descendants(editor).OfType<ConnectionGeneralSettingsView>().Single(), "bpd").Text = "PowerShell " + kind;
            if (kind == ConnectionType.PowerShell)
            {
                var page = Descendants(editor).OfType<PowershellConnectionSettingsView>().Single();
                Field<Gtk.ComboBox>(page, "cbPowerShellType").SetValue(PowerShellType.Command);
                Field<Gtk.Entry>(page, "txtCommand").Text = "Get-Date";
            }
            else
            {
                Field<Gtk.Entry>(Descendants(editor).OfType<PowerShellRemoteConsoleConnectionSettingsView>().Single(), "txtHost").Text = "ps-host";
            }

            var runAs = Descendants(editor).OfType<RunAsConnectionSettingsGrid>().Single();
            Field<Gtk.ComboBox>(runAs, "cbCredentialMode").SetValue(RunAsCredentialSource.Custom);
            Field<Gtk.Entry>(runAs, "txtUserName").Text = "runner";
        });

        SaveAndFind(editor, entry, c => c.RunAsConnection.CredentialSource == RunAsCredentialSource.Custom && c.RunAsConnection.UserName == "runner"
            && (kind == ConnectionType.PowerShell ? c.PowerShell.Command == "Get-Date" : c.PowerShell.Host == "ps-host"));
    }

    /// <summary>
    /// The Hub credential entry's page: the server chosen, the user, the vault and the entry typed are saved into the
    /// entry's Hub credential settings.
    /// </summary>
    [Fact]
    public void TheEntryEditorSavesAHubCredentialEntrysPage()
    {
        var entry = new Connection { ConnectionType = ConnectionType.Credential };
        entry.Credentials.CredentialType = CredentialResolverConnectionType.Hub;
        var editor = OpenNewEntryEditor(entry);
        gtk.Run(() =>
        {
            Field<Gtk.Entry>(Descendants(editor).OfType<Client.Views.Connections.BaseGeneralSettingsView>().Single(), "bpd").Text = "Hub credential";
            var page = Descendants(editor).OfType<Client.Views.Connections.CredentialSettings.DaldevelHubCredentialSettingsView>().Single();
            Field<Gtk.ComboBox>(page, "cbHost").SetActiveIter(Field<Gtk.ListStore>(page, "storeHosts").AppendValues("https://hub.example"));
            Field<Gtk.Entry>(page, "txtUsername").Text = "hubuser";
            Field<Gtk.Entry>(page, "txtVaultName").Text = "Shared";
            Field<Gtk.Entry>(page, "txtEntryName").Text = "Router";
        });

        SaveAndFind(editor, entry, c => c.Credentials.DaldevelHubServer == "https://hub.example" && c.Credentials.DaldevelHubUsername == "hubuser"
            && c.Credentials.DaldevelHubVaultName == "Shared" && c.Credentials.DaldevelHubEntryName == "Router");
    }

    /// <summary>
    /// The software data entry's page: the software, its version and its licence portal typed are saved into the
    /// entry's data.
    /// </summary>
    [Fact]
    public void TheEntryEditorSavesASoftwareDataEntrysPage()
    {
        var entry = new Connection { ConnectionType = ConnectionType.DataEntry };
        entry.DataEntry.ConnectionTypes.Add(new DataEntryConnectionTypeInfo(DataEntryConnectionType.Software, string.Empty));
        var editor = OpenNewEntryEditor(entry);
        gtk.Run(() =>
        {
            Field<Gtk.Entry>(Descendants(editor).OfType<Client.Views.Connections.BaseGeneralSettingsView>().Single(), "bpd").Text = "Office licence";
            var page = Descendants(editor).OfType<Client.Views.Connections.DataEntrySettings.SoftwareDataEntrySettingsView>().Single();
            Field<Gtk.Entry>(page, "txtSoftware").Text = "Office";
            Field<Gtk.Entry>(page, "txtVersion").Text = "2024";
            Field<Gtk.Entry>(page, "txtLicensePortal").Text = "https://licences.example";
        });

        SaveAndFind(editor, entry, c => c.DataEntry.Software == "Office" && c.DataEntry.SoftwareVersion == "2024" && c.DataEntry.SoftwareLicensePortal == "https://licences.example");
    }

    /// <summary>
    /// The web data entry's security questions: a question and its answer typed in their window are kept when its OK
    /// closes it, and saved into the entry.
    /// </summary>
    [Fact]
    public void TheEntryEditorSavesAWebDataEntrysSecurityQuestions()
    {
        var entry = new Connection { ConnectionType = ConnectionType.DataEntry };
        entry.DataEntry.ConnectionTypes.Add(new DataEntryConnectionTypeInfo(DataEntryConnectionType.Web, string.Empty));
        var editor = OpenNewEntryEditor(entry);
        gtk.Run(() => Field<Gtk.Entry>(Descendants(editor).OfType<Client.Views.Connections.BaseGeneralSettingsView>().Single(), "bpd").Text = "Bank site");
        Later(() => Field<Gtk.Button>(Descendants(editor).OfType<Client.Views.Connections.DataEntrySettings.WebDataEntrySettingsView>().Single(), "butSecurityQuestions").Click());
        var questions = NextDialog<Client.Windows.WebDataEntrySecurityQuestionsWindow>();
        gtk.Run(() =>
        {
            Field<Gtk.Entry>(questions, "txtQuestion1").Text = "First pet?";
            Field<PasswordEntry>(questions, "txtAnswer1").Password = "Rex";
        });
        Later(() => Descendants(questions).OfType<Gtk.Button>().Single(b => b.Name == "butOk").Click());
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => !questions.Visible), TimeSpan.FromSeconds(30)));
        SaveAndFind(editor, entry, c => c.DataEntry.SecurityQuestion1 == "First pet?" && c.DataEntry.SecurityAnswer1 == "Rex");
    }

    /// <summary>
    /// A CyberArk PSM entry's override, edited in the override window: the privileged account typed on the entry's
    /// own override page, with its override checked, comes back in the override the window returns.
    /// </summary>
    [Fact]
    public void TheOverrideWindowReturnsACyberArkPsmEntrysPrivilegedAccount()
    {
        Start();
        var entry = new Connection { ConnectionType = ConnectionType.CyberArkPSM, Name = "PSM" };
        var edited = new TaskCompletionSource<BaseConnectionOverride>();
        gtk.Run(() => GLib.Idle.Add(() =>
        {
            ConnectionOverrideManager.TryEditConnectionOverride(entry, null, ConnectionOverrideMode.UserSpecific, false, out var result);
            edited.SetResult(result);
            return false;
        }));
        var window = NextDialog<Client.Windows.Overrides.ConnectionOverrideSettingsWindow>();
        gtk.Run(() =>
        {
            var page = Descendants(window).OfType<Client.Views.Connections.Overrides.CyberArkPSMConnectionOverrideSettingsView>().Single();
            Field<Gtk.CheckButton>(page, "chkOverridePrivilegedAccount").Active = true;
            Field<Gtk.Entry>(page, "txtPrivilegedAccount").Text = "psm-admin";
            Descendants(window).OfType<Gtk.Button>().Single(b => b.Name == "butSave").Click();
        });

        Assert.True(edited.Task.Wait(TimeSpan.FromSeconds(30)));
        Assert.True(edited.Task.Result is { OverrideCyberArkPrivilegedAccount: true, CyberArkPrivilegedAccount: "psm-admin", IsEmpty: false });
    }
}
