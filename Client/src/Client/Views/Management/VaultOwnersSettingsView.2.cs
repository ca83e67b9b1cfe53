/*
 * Lets the user pick the owner users and roles of a vault through a role browser dialog, and
 * writes the choice back to the repository entity on Save. The owner names and their IDs are held
 * as two parallel arrays copied from the repository settings at construction. The dialog replaces
 * both together on OK and Save copies both back, so a cancelled dialog or an unsaved view leaves
 * the entity as it was. The link button's label doubles as a summary of the current selection.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Interfaces;
using Preferences = Client.Views.Preferences;
using Gtk;
using Microsoft.IdentityModel.Tokens;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

namespace Client.Views.Management
{
    public class VaultOwnersSettingsView : Frame, ISettingPage
    {
        [Client.Utils.UI]
        private readonly LinkButton butVaultOwners;

        private string[] vaultOwnerUsersAndRoles = Array.Empty<string>();
        private string[] vaultOwnerUsersAndRolesIDs = Array.Empty<string>();
        private readonly RepositoryEntity repositoryEntity;
        /// <summary>
        /// Defaults to the current UI engine; the engine-taking constructor overrides it only with
        /// a non-null engine.
        /// </summary>
        private readonly ConnectionEngine engine = EngineCurrencyManager.CurrentUIEngine;

        public VaultOwnersSettingsView(RepositoryEntity repositoryEntity) : this(repositoryEntity, Client.Helpers.BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// The vault settings window's form: the owners are formatted and browsed in this engine.
        /// </summary>
        public VaultOwnersSettingsView(ConnectionEngine engine, RepositoryEntity repositoryEntity) : this(repositoryEntity, Client.Helpers.BuilderHelper.CreateBuilder(), engine)
        {
        }

        private VaultOwnersSettingsView(RepositoryEntity repositoryEntity, Builder builder, ConnectionEngine engine = null) : base(builder.GetRawOwnedObject(nameof(VaultOwnersSettingsView)))
        {
            this.engine = engine ?? this.engine;
            builder.Autoconnect(this);
            Client.Utils.WidgetUtils.Translate(this);

            this.repositoryEntity = repositoryEntity;
            vaultOwnerUsersAndRoles = repositoryEntity.RepositorySettings.VaultOwnerUsersAndRoles;
            vaultOwnerUsersAndRolesIDs = repositoryEntity.RepositorySettings.VaultOwnerUsersAndRolesIDs;
            // A null or empty owner list shows a prompt instead of formatted roles.
            butVaultOwners.Label = vaultOwnerUsersAndRoles.IsNullOrEmpty() ? MsgResources.SelectRolesOrUsers : engine.Context.Role.FormatRoles(vaultOwnerUsersAndRoles);
        }

        public bool Save()
        {
            repositoryEntity.RepositorySettings.VaultOwnerUsersAndRoles = vaultOwnerUsersAndRoles;
            repositoryEntity.RepositorySettings.VaultOwnerUsersAndRolesIDs = vaultOwnerUsersAndRolesIDs;
            return true;
        }

        private void OnVaultOwnersClicked(object sender, EventArgs args)
        {
            Client.Windows.SecurityRoleBrowserWindow rolesBrowser = new Client.Windows.SecurityRoleBrowserWindow(engine);
            try
            {
                rolesBrowser.Header = UIResources.gbChooseVaultOwners;

                // In hub mode the hub roles are loaded into the browser first, before the existing
                // owners are preselected.
                if (DataSourceManager.IsHub)
                {
                    rolesBrowser.LoadHubRoles(null, null);
                }

                rolesBrowser.LoadUserRolesToSelection(vaultOwnerUsersAndRoles.ToArray());
                // Any response other than OK returns early and leaves both arrays and the label
                // untouched; the finally block still disposes the browser.
                if (rolesBrowser.Run() == (int)ResponseType.Ok)
                {
                    vaultOwnerUsersAndRoles = rolesBrowser.Roles;
                    vaultOwnerUsersAndRolesIDs = rolesBrowser.RolesIDs;
                }
                else
                {
                    return;
                }

                // The label is rebuilt the same way as in the constructor, so clearing every owner
                // brings the prompt back.
                butVaultOwners.Label = vaultOwnerUsersAndRoles.IsNullOrEmpty() ? MsgResources.SelectRolesOrUsers : engine.Context.Role.FormatRoles(vaultOwnerUsersAndRoles);
            }
            finally
            {
                rolesBrowser.Dispose();
            }
        }
    }
}
