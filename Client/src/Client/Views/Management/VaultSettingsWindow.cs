/*
 * A modal dialog that edits one vault through a stack of setting pages: general and users/groups
 * are always added, and security and vault owners are added only for administrators whose data
 * source supports them. The constructor loads the repository's user and role assignments into one
 * list. OK saves each page in stack order and closes the dialog only when every page succeeds. The
 * assignments are written back only when SaveRepositoryUserRoles is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Interfaces;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Management
{
    public class VaultSettingsWindow : BaseModalDialog
    {
        private const string GENERAL = "general";
        private const string USER_GROUPS = "userGroups";
        private const string SECURITY = "security";
        private const string VAULT_OWNERS = "vaultOwners";

        [Builder.Object] private readonly Stack settingsStack;

        private readonly BaseConnectionDataSource dataSource;
        private readonly RepositoryEntity repository;

        private readonly VaultSecuritySettingsView vaultSecuritySettingsView;
        private readonly VaultGeneralSettingsView vaultGeneralSettingsView;

        private readonly bool isNew;

        public VaultSettingsWindow(RepositoryEntity repository, BaseConnectionDataSource dataSource, bool isNew = false)
            : this(repository, dataSource, isNew, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Combined user and role assignments; Save replaces this list with the one held by the
        /// users page, so later edits apply to that list.
        /// </summary>
        private SortableBindingList<RepositoryAssignmentEntity> repositoryAssignment =
            new SortableBindingList<RepositoryAssignmentEntity>();

        private VaultSettingsWindow(RepositoryEntity repository, BaseConnectionDataSource dataSource, bool isNew,
            Builder builder)
            : base(builder.GetRawOwnedObject(nameof(VaultSettingsWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.repository = repository;
            this.dataSource = dataSource;
            this.isNew = isNew;

            // Engine comes from the base class; both views are built here so LoadStacks can add
            // them.
            vaultSecuritySettingsView = new VaultSecuritySettingsView(Engine, this.repository, this.isNew);
            vaultGeneralSettingsView = new VaultGeneralSettingsView(Engine, this.repository);

            // Users go in before roles; the IsRole flag later splits them apart again.
            repositoryAssignment.AddRange(this.dataSource.Security.GetRepositoryUsers(this.repository.ID));
            repositoryAssignment.AddRange(this.dataSource.Security.GetRepositoryRoles(this.repository.ID));

            LoadStacks();
        }

        public Connection Template
        {
            get => vaultGeneralSettingsView.Template;
        }

        /// <summary>
        /// Marks the first assignment with a matching user ID as a member; an unknown ID changes
        /// nothing, and nothing is saved until SaveRepositoryUserRoles.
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
            // The same list is sent twice, once as non-role entries to the user update and once as
            // role entries to the role update.
            dataSource.Security.UpdateRepositoryUsers(repository.ID,
                repositoryAssignment.Where(r => r.IsRole == false));
            dataSource.Security.UpdateRepositoryRoles(repository.ID,
                repositoryAssignment.Where(r => r.IsRole == true));
        }

        private void LoadStacks()
        {
            settingsStack.AddTitled(vaultGeneralSettingsView, GENERAL, UIResources.lblGeneral);
            settingsStack.AddTitled(
                new VaultUsersAndUserGroupsSettingsView(repository, dataSource, true), USER_GROUPS,
                UIResources.gbUsersRoles);
            // A null DataSource counts as unsupported, so the page is skipped.
            if (Engine.Context.IsAdministrator)
            {
                if (Engine.DataSource?.MasterPasswordEnabled == true)
                {
                    settingsStack.AddTitled(vaultSecuritySettingsView, SECURITY, UIResources.lblSecurity);
                }
            }

            if (Engine.Context.IsAdministrator)
            {
                if (Engine.DataSource?.IsVaultOwnerSupported == true)
                {
                    settingsStack.AddTitled(new VaultOwnersSettingsView(Engine, repository), VAULT_OWNERS,
                        UIResources.gbVaultOwners);
                }
            }
        }

        private bool Save()
        {
            // Every page added to the stack must implement ISettingPage for this loop to work;
            // pages save in the order they were added.
            foreach (ISettingPage child in settingsStack.Children)
            {
                // The first page that fails stops the loop, and later pages are not saved.
                if (!child.Save())
                {
                    return false;
                }

                if (child is VaultUsersAndUserGroupsSettingsView vUUGSV)
                {
                    // The window takes over the users page's assignment list so
                    // SaveRepositoryUserRoles writes what that page edited.
                    repositoryAssignment = vUUGSV.RepositoryAssignment;
                }
            }

            return true;
        }


        private void OnOk(object sender, EventArgs args)
        {
            // When Save fails the dialog stays open and sends no response.
            if (!Save())
            {
                return;
            }

            Respond(ResponseType.Ok);
            Hide();
        }
    }
}
