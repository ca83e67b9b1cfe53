/*
 * Lists a vault's users and then its roles in a tree with an access checkbox per row. Columns
 * hold, in order: the access flag, image, name, description, an administrator check icon, type
 * name, and the assignment entity itself. Toggling a row, Select All and Unselect All change only
 * the flag column and skip administrator rows. Save copies the flags into the entities and writes
 * users and roles to the data source separately. The entity list is also exposed for
 * VaultSettingsWindow.
 */
using System;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;
using Client.Interfaces;
using Client.Windows;

namespace Client.Views.Management
{
    public class VaultUsersAndUserGroupsSettingsView : Box, ISettingPage
    {
        const int MODEL_COLUMN_HAS_ACCESS = 0;
        /// <summary>
        /// Matches the seventh value appended per row in LoadUsers, which is the entity.
        /// </summary>
        const int MODEL_COLUMN_VALUE = 6;

        [UI] private readonly TreeView tvUsers;
        [UI] private readonly TreeStore storeUsers;
        [UI] private readonly Button butSelectAll;
        [UI] private readonly Button butUnselectAll;

        [UI] private readonly Entry txtName;
        [UI] private readonly Label lblName;

        private readonly RepositoryEntity _repository;
        private readonly BaseConnectionDataSource _dataSource;

        /// <summary>
        /// Filled by LoadUsers in the constructor; the store rows hold the same entity objects.
        /// </summary>
        private SortableBindingList<RepositoryAssignmentEntity> _repositoryAssignments = null;
        public SortableBindingList<RepositoryAssignmentEntity> RepositoryAssignment => _repositoryAssignments;

        public VaultUsersAndUserGroupsSettingsView(RepositoryEntity repository, BaseConnectionDataSource dataSource, bool hideVaultName = false)
            : this(repository, dataSource, hideVaultName, BuilderHelper.CreateBuilder())
        {
        }

        private VaultUsersAndUserGroupsSettingsView(RepositoryEntity repository, BaseConnectionDataSource dataSource, bool hideVaultName, Builder builder) : base(builder.GetRawOwnedObject("VaultUsersAndUserGroupsSettingsView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            _repository = repository;
            _dataSource = dataSource;

            if (hideVaultName)
            {
                this.txtName.Visible = false;
                this.lblName.Visible = false;
            }
            else
            {
                // The name is only displayed; Save does not write it back.
                this.txtName.Text = repository.Name;
            }

            LoadUsers();
        }

        public bool Save()
        {
            this.storeUsers.Foreach((model, path, iter) =>
            {
                // Administrator rows are skipped, so they keep the membership they were loaded
                // with.
                if (!(model.GetValue(iter, MODEL_COLUMN_VALUE) is RepositoryAssignmentEntity item) || item.IsAdministrator)
                {
                    return false;
                }

                item.IsMember = (bool)this.storeUsers.GetValue(iter, MODEL_COLUMN_HAS_ACCESS);
                model.SetValue(iter, MODEL_COLUMN_VALUE, item);

                // Locates the row's entity in the list so the list entry carries the same
                // membership as the row.
                var index = _repositoryAssignments.IndexOf(item);
                _repositoryAssignments[index].IsMember = item.IsMember;

                return false;
            });

            _dataSource.Security.UpdateRepositoryUsers(_repository.ID, _repositoryAssignments.Where(r => !r.IsRole));

            _dataSource.Security.UpdateRepositoryRoles(_repository.ID, _repositoryAssignments.Where(r => r.IsRole));

            // Always returns true once both updates are issued.
            return true;
        }

        private void LoadUsers()
        {
            _repositoryAssignments = new SortableBindingList<RepositoryAssignmentEntity>();
            _repositoryAssignments.AddRange(_dataSource.Security.GetRepositoryUsers(_repository.ID));
            _repositoryAssignments.AddRange(_dataSource.Security.GetRepositoryRoles(_repository.ID));

            foreach (var assignment in _repositoryAssignments)
            {
                // Every assignment becomes a top-level row. Values follow the column order, and
                // administrators get a check icon in column 4.
                storeUsers.AppendValues(
                    assignment.IsMember,
                    assignment.Image.ToPixbuf(),
                    assignment.Name,
                    assignment.Description,
                    assignment.IsAdministrator ? ImageResources.StatusCheckSmall.ToPixbuf() : null,
                    assignment.TypeName,
                    assignment);
            }
        }

        /// <summary>
        /// The path string comes from the toggle cell. The row's flag flips only if the row exists,
        /// the flag is a bool, and the row is not an administrator. Entities stay unchanged until
        /// Save.
        /// </summary>
        private void OnToggleHasAccess(object sender, ToggledArgs args)
        {
            if (!storeUsers.GetIterFromString(out var iter, args.Path))
            {
                return;
            }

            if (!(storeUsers.GetValue(iter, MODEL_COLUMN_HAS_ACCESS) is bool oldValue))
            {
                return;
            }

            if (!(storeUsers.GetValue(iter, MODEL_COLUMN_VALUE) is RepositoryAssignmentEntity item) || item.IsAdministrator)
            {
                return;
            }

            storeUsers.SetValue(iter, MODEL_COLUMN_HAS_ACCESS, !oldValue);
        }

        /// <summary>
        /// Sets every non-administrator row's access flag to the given value; administrator rows
        /// are skipped, as in Save.
        /// </summary>
        private void ApplyAll(bool value)
        {
            this.storeUsers.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, MODEL_COLUMN_VALUE) is RepositoryAssignmentEntity item) || item.IsAdministrator)
                {
                    return false;
                }

                this.storeUsers.SetValue(iter, MODEL_COLUMN_HAS_ACCESS, value);

                return false;
            });
        }

        private void OnSelectAll(object sender, EventArgs args)
        {
            ApplyAll(true);
        }

        private void OnUnselectAll(object sender, EventArgs args)
        {
            ApplyAll(false);
        }
    }
}
