using System.Reflection;
using Client.Views.Controls;
using Client.Windows;
using Client.Windows.PasswordGenerator;
using Client.Windows.Permissions;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Linux.Tests;

public partial class StartTests
{
    static void Handler(object owner, string name) =>
        owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(owner, [null, EventArgs.Empty]);

    /// <summary>Clearing the quick connect history empties the host list down to its one empty row.</summary>
    [Fact]
    public void ClearingTheQuickConnectHistoryEmptiesTheHostList()
    {
        Start();
        var rows = gtk.Run(() =>
        {
            Kernel.OptionService.Options.QuickConnect.AddRange(["alpha-host", "beta-host"]);
            var dialog = new QuickConnectWindow();
            Handler(dialog, "OnButClearHistory");
            var rows = Field<Gtk.ListStore>(dialog, "storeHosts").IterNChildren();
            dialog.Destroy();
            return rows;
        });

        Assert.Equal(1, rows);
    }

    /// <summary>The view button of the third command parameter reveals the third parameter, not the second.</summary>
    [Fact]
    public void TheThirdParameterViewButtonRevealsTheThirdParameter()
    {
        Start();
        var entry = new Connection { ConnectionType = ConnectionType.CommandLine, Name = "Parameters" };
        entry.Cmd.Parameter2DataType = CmdParamDataType.Password;
        entry.Cmd.Parameter3DataType = CmdParamDataType.Password;
        entry.Cmd.Parameter2DefaultValue = "second";
        entry.Cmd.Parameter3DefaultValue = "third";
        var revealed = gtk.Run(() =>
        {
            var dialog = new PromptCmdParametersWindow(entry);
            Field<Gtk.Button>(dialog, "butViewParameter3").Click();
            var revealed = (Field<PasswordEntry>(dialog, "txtValueParameter2").Visibility, Field<PasswordEntry>(dialog, "txtValueParameter3").Visibility);
            dialog.Destroy();
            return revealed;
        });

        Assert.Equal((false, true), revealed);
    }

    /// <summary>The password generator opened without an entry's complexity lists no "Connection" template.</summary>
    [Fact]
    public void APasswordGeneratorWithoutAComplexityListsNoConnectionTemplate()
    {
        Start();
        var names = gtk.Run(() =>
        {
            var dialog = new PasswordGeneratorWindow(false, null, EngineCurrencyManager.CurrentUIEngine);
            var names = new List<string>();
            Field<Gtk.TreeStore>(dialog, "templateStore").Foreach((model, _, iter) =>
            {
                names.Add((string)model.GetValue(iter, 0));
                return false;
            });
            dialog.Destroy();
            return names;
        });

        Assert.DoesNotContain(BusinessResources.Template_PasswordComplexity, names);
    }

    /// <summary>
    /// A custom value's edit cancelled in its popover, then a new value added: the new value is added beside the
    /// edited one instead of replacing it.
    /// </summary>
    [Fact]
    public void AValueAddedAfterACancelledEditKeepsTheEditedValue()
    {
        Start();
        var entry = PasswordListEntry();
        var item = new PasswordListItem { Name = "Router", User = "admin", CustomProperties = [new PasswordListCustomValue { Name = "Port", Value = "22" }] };
        var names = gtk.Run(() =>
        {
            var dialog = new PasswordListItemWindow(EngineCurrencyManager.CurrentUIEngine, entry, item);
            var store = Field<Gtk.ListStore>(dialog, "storeCustomValues");
            store.GetIterFirst(out var first);
            Field<Gtk.TreeView>(dialog, "tvCustomValue").Selection.SelectIter(first);
            Field<Gtk.Button>(dialog, "butEdit").Click();
            Handler(dialog, "OnCancelCustomValue");
            Field<Gtk.Button>(dialog, "butAdd").Click();
            Field<Gtk.Entry>(dialog, "txtCustomValueName").Text = "Protocol";
            Field<PasswordEntry>(dialog, "txtCustomValueValue").Password = "ssh";
            Field<Gtk.Button>(dialog, "butOkCustomValue").Click();
            var names = new List<string>();
            store.Foreach((model, _, iter) =>
            {
                names.Add((string)model.GetValue(iter, 0));
                return false;
            });
            dialog.Destroy();
            return names;
        });

        Assert.Equal(["Port", "Protocol"], names);
    }

    /// <summary>
    /// The custom permissions dialog, loaded again with a permission without Add or Edit, leaves that permission
    /// without Edit, attachments or documentation.
    /// </summary>
    [Fact]
    public void ReloadingTheCustomPermissionsDialogGrantsNoEdit()
    {
        Start();
        var second = new HubEntryPermission();
        gtk.Run(() =>
        {
            var dialog = new GrantCustomHubPermissionsWindow(new HubEntryPermission { AddEntries = true, EditEntries = true, ManageAttachments = true, ManageDocumentation = true });
            dialog.LoadUserGroupOrRolePermissionsSet(second);
            dialog.Destroy();
        });

        Assert.Equal((false, false, false), (second.EditEntries, second.ManageAttachments, second.ManageDocumentation));
    }
}
