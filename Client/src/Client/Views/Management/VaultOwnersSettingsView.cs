/*
 * Lets the user choose which users and roles own a vault, keeping the choice in two working
 * arrays, names and IDs, taken from the repository settings at construction. Clicking the link
 * button opens a security role browser preselected with the current names; confirming replaces
 * both arrays and relabels the button. Save writes both arrays back to the repository settings, so
 * the repository only changes when Save is called.
 */
using System.Linq;
using Client.Utils;
using Client.Views;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Helpers;
using System;
using Client.Interfaces;

namespace Client.Views.Management;

public class VaultOwnersSettingsView : BaseView, ISettingPage
{
    [UI] private readonly Gtk.LinkButton butVaultOwners = null;

    private readonly RepositoryEntity repositoryEntity;
    
    public VaultOwnersSettingsView(ConnectionEngine engine, RepositoryEntity repositoryEntity) : this(engine, repositoryEntity, BuilderHelper.CreateBuilder())
    {
        
    }

    string[] vaultOwnerUsersAndRoles = Array.Empty<string>();

    string[] vaultOwnerUsersAndRolesIDs = Array.Empty<string>();

    private VaultOwnersSettingsView(ConnectionEngine engine, RepositoryEntity repositoryEntity, Gtk.Builder builder) : base(engine, builder.GetRawOwnedObject(nameof(VaultOwnersSettingsView)))
    {
        builder.Autoconnect(this);
        WidgetUtils.Translate(this);

        this.repositoryEntity = repositoryEntity;
        this.vaultOwnerUsersAndRoles = repositoryEntity.RepositorySettings.VaultOwnerUsersAndRoles;
        this.vaultOwnerUsersAndRolesIDs = repositoryEntity.RepositorySettings.VaultOwnerUsersAndRolesIDs;
        // A null or empty owner list shows a prompt label; otherwise the names are formatted by
        // the current role context.
        this.butVaultOwners.Label = vaultOwnerUsersAndRoles.IsNullOrEmpty() ? MsgResources.SelectRolesOrUsers : this.Engine.Context.Role.FormatRoles(vaultOwnerUsersAndRoles);
    }

    public bool Save()
    {
        this.repositoryEntity.RepositorySettings.VaultOwnerUsersAndRoles = vaultOwnerUsersAndRoles;
        this.repositoryEntity.RepositorySettings.VaultOwnerUsersAndRolesIDs = vaultOwnerUsersAndRolesIDs;
        return true;
    }

    private void OnVaultOwnersClicked(object sender, EventArgs args)
    {
        using var srbw = new SecurityRoleBrowserWindow(this.Engine, false);
        srbw.Header = UIResources.gbChooseVaultOwners;

        // For hub data sources the browser's hub roles are loaded first, then the current
        // selection is applied.
        if (DataSourceManager.IsHub)
        {
            srbw.LoadHubRoles(null, null);
        }

        // ToArray hands the browser a new array, so whatever it does with it leaves the field
        // itself unchanged.
        srbw.LoadUserRolesToSelection(this.vaultOwnerUsersAndRoles.ToArray());

        if (srbw.Run() == (int)Gtk.ResponseType.Ok)
        {
            vaultOwnerUsersAndRoles = srbw.Roles;
            vaultOwnerUsersAndRolesIDs = srbw.RolesIDs;
        }
        else
        {
            // Any response other than Ok leaves both arrays and the button label as they were.
            return;
        }

        this.butVaultOwners.Label = vaultOwnerUsersAndRoles.IsNullOrEmpty() ? MsgResources.SelectRolesOrUsers : this.Engine.Context.Role.FormatRoles(vaultOwnerUsersAndRoles);
    }
}
