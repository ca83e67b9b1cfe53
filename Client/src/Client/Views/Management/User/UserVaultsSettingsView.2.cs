/*
 * Shows every vault from the data source's context with a checkbox for whether the user has
 * access, and saves the checked ones through the user's security. LoadSettings checks a row when
 * an assigned repository has the same ID. SetControlStates hides the list and disables the bulk
 * buttons while the user type is Admin, and OptionChanged updates currentUserType so that this
 * state follows the user-type choice. Save turns the checkbox column into each vault's Selected
 * flag before filtering.
 */
using System;
using System.Linq;
using Gdk;
using Gtk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Client.Helpers;
using Client.Interfaces;
using Client.Views.Controls;
using static Daldevel.RemoteDesktopManager.Services.Extensions;

namespace Client.Views.Management.User    
{
    public class UserVaultsSettingsView : Grid, ISettingPage, IOptionChangeAware    
    {
        /// <summary>
        /// Column 0 holds the access checkbox and column 4 the RepositoryEntity; columns 1 to 3
        /// hold the image, name and description appended in LoadSettings.
        /// </summary>
        private const int MODEL_COLUMN_HAS_ACCESS = 0;
        private const int MODEL_COLUMN_VALUE = 4;
#pragma warning disable CS0169
        [Builder.Object] private readonly Frame frameVaults;
        [Builder.Object] private readonly ScrolledWindow scrolledWindowAdmin;
     
        [Builder.Object] private readonly Box boxAdmin;
        [Builder.Object] private readonly Button butSelectAll;
        [Builder.Object] private readonly Button butUnselectAll;
        [Builder.Object] private readonly TreeView tvVaults;
        [Builder.Object] private readonly ListStore storeVaults;
#pragma warning restore CS0169

        private readonly BaseConnectionDataSource dataSource;
        private readonly UserEntity user;
        /// <summary>
        /// Initialised from the user's administrator flag and replaced only in OptionChanged.
        /// </summary>
        private UserType currentUserType;

        public UserVaultsSettingsView(UserEntity user, BaseConnectionDataSource dataSource) : this(user, dataSource, BuilderHelper.CreateBuilder())
        {
        }

        private UserVaultsSettingsView(UserEntity user, BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject(nameof(UserVaultsSettingsView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.user = user;
            this.dataSource = dataSource;
            currentUserType = this.user.UserSecurity.IsAdministrator ? UserType.Admin : UserType.User;

            boxAdmin.Add(new InfoTextView
            {
                Text = UIResources.lblRepositoriesAreOnlyAvailableIfTheUserIsNotAnAdministrator
            });
            
            LoadSettings();
            SetControlStates();
        }

        public bool Save()
        {
            var vaults = new System.Collections.Generic.List<RepositoryEntity>();

            storeVaults.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, MODEL_COLUMN_VALUE) is RepositoryEntity vault))
                {
                    return false; // continue
                }

                // Selected is set on every vault, checked or not, so none keeps a value from an
                // earlier save.
                vault.Selected = (bool)storeVaults.GetValue(iter, MODEL_COLUMN_HAS_ACCESS);
                vaults.Add(vault);
                return false;
            });

            // Only selected vaults are passed; with none checked, an empty array is saved.
            user.UserSecurity.SaveRepositories(vaults.Where(r => r.Selected).ToArray());
            return true;
        }

        public void OptionChanged(string optionName, object option)
        {
            if (optionName == "UserType" && option is UserType userType)
            {
                currentUserType = userType;
                SetControlStates();
            }
        }

        private void LoadSettings()
        {
            var assignedRepositories = user.UserSecurity.GetRepositories();
            var availableRepositories = dataSource.Context.Repositories;

            foreach (var vault in availableRepositories)
            {
                // Matching is by ID against the assigned list, so a vault is checked even when the
                // assigned entry is a different object.
                storeVaults.AppendValues(assignedRepositories.Any(s => s.ID == vault.ID), vault.SmallImage.ToPixbuf(), vault.Name, vault.Description, vault);
            }
        }

        private void SetControlStates()
        {
            var administratorSelected = currentUserType == UserType.Admin;

            scrolledWindowAdmin.Visible = administratorSelected;
            // For example, switching to Admin shows the notice, hides the vault frame and disables
            // both bulk buttons; switching back reverses all three.
            butSelectAll.Sensitive = currentUserType != UserType.Admin;
            butUnselectAll.Sensitive = currentUserType != UserType.Admin;

            frameVaults.Visible = currentUserType != UserType.Admin;
        }

        private void OnSelectAll(object sender, EventArgs args)
        {
            // Unlike the role pages, every row is set here, with no administrator filter.
            storeVaults.Foreach((model, path, iter) =>
            {
                model.SetValue(iter, MODEL_COLUMN_HAS_ACCESS, true);
                return false;
            });
        }

        private void OnUnselectAll(object sender, EventArgs args)
        {
            storeVaults.Foreach((model, path, iter) =>
            {
                model.SetValue(iter, MODEL_COLUMN_HAS_ACCESS, false);
                return false;
            });
        }

        private void OnToggleHasAccess(object sender, ToggledArgs args)
        {
            // The path string from the toggled event is turned into a row iterator; an unknown
            // path ends the handler.
            if (!storeVaults.GetIterFromString(out var iter, args.Path))
            {
                return;
            }

            if (!(storeVaults.GetValue(iter, MODEL_COLUMN_HAS_ACCESS) is bool hasAccess))
            {
                return;
            }

            storeVaults.SetValue(iter, MODEL_COLUMN_HAS_ACCESS, !hasAccess);
        }
    }
}
