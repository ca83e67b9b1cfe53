using Client.Utils;
using Client.Views.Connections;
using Client.Views.Connections.RootSettings;
using Client.Views.Connections.SessionToolSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using SecurityRoleOverride = Daldevel.Hub.Interoperability.Common.SecurityRoleOverride;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// The session tool pages save what the user typed: the command line tool's working directory typed in its box, and
    /// the SSH command line tool's command.
    /// </summary>
    [Fact]
    public void TheSessionToolPagesSaveTheTypedDirectoryAndCommand()
    {
        Start();
        var (commandLine, ssh) = gtk.Run(() =>
        {
            var entry = new Connection { ConnectionType = ConnectionType.SessionTool, Tools = { ConnectionType = SessionToolConnectionType.CommandLine } };
            var page = new CommandLineSessionToolSettingsView(EngineCurrencyManager.CurrentUIEngine, entry, ConnectionEditMode.Default);
            Field<Gtk.Entry>(page, "txtCommandLine").Text = "make";
            Field<Gtk.CheckButton>(page, "chkChangeDefaultWorkingDirectory").Active = true;
            Field<Gtk.Entry>(page, "txtWorkingDirectory").Text = "/srv/build";
            var commandLine = new Connection { ConnectionType = ConnectionType.SessionTool, Tools = { ConnectionType = SessionToolConnectionType.CommandLine } };
            Assert.True(page.SaveInConnection(commandLine));
            page.Destroy();

            entry = new Connection { ConnectionType = ConnectionType.SessionTool, Tools = { ConnectionType = SessionToolConnectionType.SSHCommandLine } };
            var sshPage = new SSHCommandLineSessionToolSettingsView(EngineCurrencyManager.CurrentUIEngine, entry, ConnectionEditMode.Default);
            Field<Gtk.TextView>(sshPage, "txtCommand").Buffer.Text = "uptime";
            var ssh = new Connection { ConnectionType = ConnectionType.SessionTool, Tools = { ConnectionType = SessionToolConnectionType.SSHCommandLine } };
            Assert.True(sshPage.SaveInConnection(ssh));
            sshPage.Destroy();
            return (commandLine, ssh);
        });

        Assert.Equal("/srv/build", commandLine.CommandLineWorkingDirectory);
        Assert.Equal("uptime", ssh.CommandLine);
    }

    /// <summary>The root entry's page: the domain typed under the default credentials is saved as the root's domain.</summary>
    [Fact]
    public void TheRootPageSavesTheTypedDomain()
    {
        Start();
        var saved = gtk.Run(() =>
        {
            var root = new Connection { ConnectionType = ConnectionType.Root, Name = "Company", Root = { Domain = "old.example" } };
            var page = new RootGeneralSettingsView(EngineCurrencyManager.CurrentUIEngine, root, ConnectionEditMode.Default, false);
            Field<Gtk.ComboBox>(page, "cbCredentialSource").SetValue(CredentialSourceMode.Default);
            Field<Gtk.Entry>(page, "txtDomain").Text = "corp.example";
            var saved = new Connection { ConnectionType = ConnectionType.Root, Root = { Domain = "old.example" } };
            Assert.True(page.SaveInConnection(saved));
            page.Destroy();
            return saved;
        });

        Assert.Equal("corp.example", saved.Root.Domain);
    }

    /// <summary>
    /// An entry whose stored permission is Custom with an empty role list (RoleValues "", which reads as no roles
    /// array): its permission editor loads and shows the roles prompt.
    /// </summary>
    [Fact]
    public void APermissionEditorLoadsACustomPermissionWithoutRoles()
    {
        Start();
        var entry = new Connection { ConnectionType = ConnectionType.RDPConfigured };
        entry.Security.Permissions = [new ConnectionPermission { Right = SecurityRoleRight.Create, Override = SecurityRoleOverride.Custom, RoleValues = "" }];
        var label = gtk.Run(() =>
        {
            var editor = new PermissionsEditorView { RoleRight = SecurityRoleRight.Create, AllowNever = true };
            editor.LoadPermission(entry, false);
            var text = Field<Gtk.Label>(editor, "lblRolesUsers").Text;
            editor.Destroy();
            return text;
        });

        Assert.False(string.IsNullOrEmpty(label));
    }
}
