/*
 * Modal dialog that edits a vault through titled pages in a stack. General and users/groups pages
 * are always added. Security and vault-owner pages are added only for administrators, and only
 * when the current data source supports master passwords or vault owners. At construction it loads
 * its own list of the vault's user and role assignments. Saving calls each page in turn and then
 * takes the users/groups page's list as its own. OK closes the dialog only when every page saved.
 */
using System;
using System.Linq;

using Client.Helpers;
using Client.Interfaces;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Management
{
    public class VaultSettingsWindow : BaseModalDialog
    {
        private const string GENERAL = "general";
        private const string USER_GROUPS = "userGroups";
        private const string SECURITY = "security";
        private const string VAULT_OWNERS = "vaultOwners";

        [UI] private readonly Stack settingsStack;
        private readonly BaseConnectionDataSource dataSource;
        private readonly RepositoryEntity repository;
        /// <summary>
        /// Always created, but only shown when the security page is added in LoadStacks.
        /// </summary>
        private readonly VaultSecuritySettingsView vaultSecuritySettingsView;
        private readonly VaultGeneralSettingsView vaultGeneralSettingsView;
        private readonly bool isNew;

        public VaultSettingsWindow(RepositoryEntity repository, BaseConnectionDataSource dataSource, bool isNew = false)
            : this(repository, dataSource, isNew, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Users are added before roles; the IsRole flag later splits them apart again.
        /// </summary>
        private SortableBindingList<RepositoryAssignmentEntity> repositoryAssignment = new SortableBindingList<RepositoryAssignmentEntity>();
        private VaultSettingsWindow(RepositoryEntity repository, BaseConnectionDataSource dataSource, bool isNew, Builder builder) : base(builder.GetRawOwnedObject("VaultSettingsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.repository = repository;
            this.dataSource = dataSource;
            this.isNew = isNew;

            vaultSecuritySettingsView = new VaultSecuritySettingsView(this.repository);
            vaultGeneralSettingsView = new VaultGeneralSettingsView(this.repository);


            repositoryAssignment.AddRange(this.dataSource.Security.GetRepositoryUsers(this.repository.ID));
            repositoryAssignment.AddRange(this.dataSource.Security.GetRepositoryRoles(this.repository.ID));

            LoadStacks();
        }

        /// <summary>
        /// Marks the first assignment with this UserId as a member in memory only; an unknown ID
        /// does nothing. The change reaches the data source only through SaveRepositoryUserRoles.
        /// </summary>
        public void AssignToRepository(Guid userID)
        {
            var assignment = repositoryAssignment.FirstOrDefault(t => t.UserId == userID);
            if (assignment == null)
            {
                return;
            }

            assignment.IsMember = true;
        }

        public void SaveRepositoryUserRoles()
        {
            // Non-role entries are sent as users and role entries as roles, both for this vault's
            // ID.
            this.dataSource.Security.UpdateRepositoryUsers(repository.ID, repositoryAssignment.Where(r => !r.IsRole));
            this.dataSource.Security.UpdateRepositoryRoles(repository.ID, repositoryAssignment.Where(r => r.IsRole));
        }

        private void LoadStacks()
        {
            this.settingsStack.AddTitled(vaultGeneralSettingsView, GENERAL, UIResources.lblGeneral);

            // Passes true to hide the vault name field, since the general page already covers the
            // vault.
            this.settingsStack.AddTitled(new VaultUsersAndUserGroupsSettingsView(repository, dataSource, true), USER_GROUPS, UIResources.gbUsersRoles);

            // A null Engine.DataSource counts as unsupported, so the page is skipped.
            if (Engine.Context.IsAdministrator && (Engine.DataSource?.MasterPasswordEnabled ?? false))
            {
                this.settingsStack.AddTitled(vaultSecuritySettingsView, SECURITY, UIResources.lblSecurity);
            }

            if (Engine.Context.IsAdministrator && (Engine.DataSource?.IsVaultOwnerSupported ?? false))
            {
                this.settingsStack.AddTitled(new VaultOwnersSettingsView(repository), VAULT_OWNERS, UIResources.gbVaultOwners);
            }
        }

        /// <summary>
        /// Pages save in the order LoadStacks added them. The first one returning false stops the
        /// loop, leaves later pages unsaved, and keeps the dialog open.
        /// </summary>
        private bool Save()
        {
            foreach (ISettingPage widget in this.settingsStack.Children)
            {
                if (!widget.Save())
                {
                    return false;
                }

                if (widget is VaultUsersAndUserGroupsSettingsView v)
                {
                    // Picks up the page's list, which that page's Save has already written to the
                    // data source.
                    repositoryAssignment = v.RepositoryAssignment;
                }
            }

            return true;
        }

        /// <summary>
        /// Exposes the general page's Template after the dialog closes.
        /// </summary>
        public Connection Template => vaultGeneralSettingsView.Template;

        private void OnOk(object sender, EventArgs args)
        {
            if (!Save())
            {
                return;
            }

            this.Respond(ResponseType.Ok);
            this.Hide();
        }
    }
}
