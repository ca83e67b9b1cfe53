using Client.Utils;
using Client.Views.Connections.ConnectionSettings;
using Client.Views.Connections.ConnectionSettings.PortForward;
using Client.Views.Connections.DocumentSettings;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// A port forward entry whose private key is stored as data, its passphrase asked for each time: the key page shows
    /// a placeholder for the key, and saved untouched it keeps the stored key and the prompt flag.
    /// </summary>
    [Fact]
    public void ThePortForwardKeyPageKeepsAStoredKeyAndItsPassphrasePrompt()
    {
        var entry = new Connection { ConnectionType = ConnectionType.PortForward };
        entry.Terminal.PrivateKeyType = PrivateKeyType.Data;
        entry.Terminal.PrivateKeyData = "-----BEGIN OPENSSH PRIVATE KEY-----";
        entry.Terminal.PrivateKeyPromptForPassPhrase = true;
        var editor = OpenNewEntryEditor(entry);

        var saved = new Connection { ConnectionType = ConnectionType.PortForward };
        Assert.True(gtk.Run(() => Descendants(editor).OfType<SshPortForwardConnectionSettingsPrivateKeyView>().Single().SaveInConnection(saved)));
        gtk.Run(() => editor.Respond(Gtk.ResponseType.Cancel));

        Assert.Equal("-----BEGIN OPENSSH PRIVATE KEY-----", saved.Terminal.PrivateKeyData);
        Assert.True(saved.Terminal.PrivateKeyPromptForPassPhrase);
    }

    /// <summary>
    /// The PowerShell entry's page: its resize-window and run-as-administrator boxes, unticked, are saved into the entry.
    /// </summary>
    [Fact]
    public void ThePowerShellPageSavesItsResizeAndRunAsAdministratorBoxes()
    {
        var entry = new Connection { ConnectionType = ConnectionType.PowerShell };
        entry.PowerShell.ResizeWindow = true;
        entry.PowerShell.RunAsAdministrator = true;
        var editor = OpenNewEntryEditor(entry);
        gtk.Run(() =>
        {
            Field<Gtk.Entry>(Descendants(editor).OfType<ConnectionGeneralSettingsView>().Single(), "bpd").Text = "Admin shell";
            var page = Descendants(editor).OfType<PowershellConnectionSettingsView>().Single();
            Field<Gtk.ComboBox>(page, "cbPowerShellType").SetValue(PowerShellType.Command);
            Field<Gtk.Entry>(page, "txtCommand").Text = "Get-Date";
            Field<Gtk.CheckButton>(page, "chkResizeWindow").Active = false;
            Field<Gtk.CheckButton>(page, "chkRunAsAdministrator").Active = false;
        });

        SaveAndFind(editor, entry, c => !c.PowerShell.ResizeWindow && !c.PowerShell.RunAsAdministrator);
    }

    /// <summary>
    /// Entry pages saved into another entry than the one they show (as a batch edit saves a page into each entry): the
    /// RDP page's keyboard choice and the command line page's working directory go into that entry.
    /// </summary>
    [Fact]
    public void EntryPagesSaveIntoTheEntryTheyAreSavedInto()
    {
        var rdp = new Connection { ConnectionType = ConnectionType.RDPConfigured, KeyboardHook = KeyboardHook.OnTheRemoteComputer };
        var editor = OpenNewEntryEditor(rdp);
        var savedRdp = new Connection { ConnectionType = ConnectionType.RDPConfigured, KeyboardHook = KeyboardHook.OnTheLocalComputer };
        Assert.True(gtk.Run(() =>
        {
            var page = Descendants(editor).OfType<RDPConnectionSettingsView>().Single();
            Field<Gtk.Entry>(page, "txtHost").Text = "terminal-server";
            return page.SaveInConnection(savedRdp);
        }));
        gtk.Run(() => editor.Respond(Gtk.ResponseType.Cancel));
        Assert.Equal(KeyboardHook.OnTheRemoteComputer, savedRdp.KeyboardHook);

        editor = OpenNewEntryEditor(new Connection { ConnectionType = ConnectionType.CommandLine });
        var savedCommand = new Connection { ConnectionType = ConnectionType.CommandLine };
        Assert.True(gtk.Run(() =>
        {
            var page = Descendants(editor).OfType<CommandLineConnectionSettingsView>().Single();
            Field<Gtk.Entry>(page, "txtCommandLine").Text = "make";
            Field<Gtk.CheckButton>(page, "chkChangeDefaultWorkingDirectory").Active = true;
            Field<Gtk.Entry>(page, "txtWorkingDirectory").Text = "/srv/build";
            return page.SaveInConnection(savedCommand);
        }));
        gtk.Run(() => editor.Respond(Gtk.ResponseType.Cancel));
        Assert.Equal("/srv/build", savedCommand.CommandLineWorkingDirectory);
    }

    /// <summary>
    /// The command line page's second and third parameters: the default value typed in each row is saved as that
    /// parameter's.
    /// </summary>
    [Fact]
    public void TheCommandLinePageSavesEachParametersDefaultValueFromItsOwnRow()
    {
        var editor = OpenNewEntryEditor(new Connection { ConnectionType = ConnectionType.CommandLine });
        var saved = new Connection { ConnectionType = ConnectionType.CommandLine };
        Assert.True(gtk.Run(() =>
        {
            var page = Descendants(editor).OfType<CommandLineConnectionSettingsView>().Single();
            Field<Gtk.Entry>(page, "txtCommandLine").Text = "deploy $PARAMETER2$ $PARAMETER3$";
            Field<PasswordEntry>(page, "txtDefaultValueParam2").Password = "staging";
            Field<PasswordEntry>(page, "txtDefaultValueParam3").Password = "eu-west";
            return page.SaveInConnection(saved);
        }));
        gtk.Run(() => editor.Respond(Gtk.ResponseType.Cancel));

        Assert.Equal(("staging", "eu-west"), (saved.Cmd.Parameter2DefaultValue, saved.Cmd.Parameter3DefaultValue));
    }

    /// <summary>A new document on a data source that keeps private attachments (the local one) starts in the Database mode.</summary>
    [Fact]
    public void ANewDocumentStartsInTheDatabaseMode()
    {
        Start();
        Assert.Equal(DocumentDataMode.Database, gtk.Run(() =>
        {
            var page = new DefaultDocumentSettingsView(EngineCurrencyManager.CurrentUIEngine, new Connection { ConnectionType = ConnectionType.Document }, ConnectionEditMode.Add);
            var mode = Field<Gtk.ComboBox>(page, "cbMode").GetSelectedValue<DocumentDataMode>();
            page.Destroy();
            return mode;
        }));
    }
}
