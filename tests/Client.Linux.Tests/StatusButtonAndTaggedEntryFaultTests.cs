using Client.Views.Controls;
using Client.Views.SystemSettings.GeneralSystemSettings;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// The data source settings' Vault page opens on a data source that forces no default status: its status button
    /// shows Do not enforce instead of throwing while the page is built.
    /// </summary>
    [Fact]
    public void TheVaultSettingsPageOpensWithoutAForcedDefaultStatus()
    {
        Start();
        var label = gtk.Run(() =>
        {
            var page = new VaultSystemSettingsView(EngineCurrencyManager.CurrentUIEngine);
            var text = Field<StatusMenuButton>(page, "mnuDefaultStatus").Label;
            page.Destroy();
            return text;
        });

        Assert.Equal(Daldevel.RemoteDesktopManager.Properties.UIResources.lblDoNotEnforce, label);
    }

    /// <summary>
    /// The vault picker of the advanced search with a limit of two: Select all makes both vaults tokens, the one whose
    /// name sits inside the other's ("b" in "ab") too.
    /// </summary>
    [Fact]
    public void ATaggedEntrySelectsAllItsValuesUpToItsLimit()
    {
        Start();
        var tokens = gtk.Run(() =>
        {
            RepositoryEntity ab = new() { Name = "ab" }, b = new() { Name = "b" };
            var entry = new TaggedEntry<RepositoryEntity>([Tuple.Create(ab, ab.DisplayName), Tuple.Create(b, b.DisplayName)]) { MaxTokenCount = 2 };
            Field<Gtk.CheckButton>(entry, "chkSelectAll").Active = true;
            var list = entry.GetTokenList().Where(t => t.Length > 0).ToArray();
            entry.Destroy();
            return list;
        });

        Assert.Equal(["ab", "b"], tokens);
    }
}
