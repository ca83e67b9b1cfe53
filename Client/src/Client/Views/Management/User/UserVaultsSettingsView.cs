/*
 * Shows every vault from the data source context with a check box for whether the user has access,
 * and stores the checked vaults through SaveRepositories. A row starts checked when the user's
 * current repositories contain a vault with the same ID. The row columns are access flag, image,
 * name, description and the RepositoryEntity, so only columns 0 and 4 are read back.
 * currentUserType starts from the user's administrator flag and follows UserType changes sent to
 * OptionChanged, hiding the vault list and disabling the bulk buttons for administrators.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Interfaces;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using Action = System.Action;

namespace Client.Views.Management.User
{
    public class UserVaultsSettingsView : BaseView, ISettingPage, IOptionChangeAware
    {
        private const int MODEL_COLUMN_HAS_ACCESS = 0;
        /// <summary>
        /// Must match the position of the entity in AppendValues; the access flag is column 0.
        /// </summary>
        private const int MODEL_COLUMN_VALUE = 4;

        [Builder.Object] private readonly Frame frameVaults;

        // Columns
        [Builder.Object] private readonly ScrolledWindow scrolledWindowAdmin;

        [Builder.Object] private readonly Box boxAdmin;

        // Common
        [Builder.Object] private readonly Button butSelectAll;
        [Builder.Object] private readonly Button butUnselectAll;

        [Builder.Object] private readonly TreeView tvVaults;
        [Builder.Object] private readonly ListStore storeVaults;

        private readonly UserEntity user;
        private UserType currentUserType;

        public UserVaultsSettingsView(ConnectionEngine engine, UserEntity user) : this(engine, user, BuilderHelper.CreateBuilder(Helpers.MethodHelper.GetThisFilePath())) { }

        private UserVaultsSettingsView(ConnectionEngine engine, UserEntity user, Builder builder) : base(engine, builder.GetRawOwnedObject("UserVaultsSettingsView"))
        {
            // Autoconnect has to fill the Builder.Object fields before boxAdmin and the store are
            // used below.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.user = user;
            // Starting state, used until a UserType change arrives through OptionChanged.
            this.currentUserType = this.user.UserSecurity.IsAdministrator ? UserType.Administrator : UserType.Standard;

            boxAdmin.Add(new InfoTextView { Text = UIResources.lblRepositoriesAreOnlyAvailableIfTheUserIsNotAnAdministrator });

            LoadSettings();
            SetControlStates();
        }

        private BaseConnectionDataSource DataSource => this.Engine.DataSource;

        /// <summary>
        /// Save does not look at currentUserType, so the checked set is stored even while the vault
        /// list is hidden for an administrator.
        /// </summary>
        public bool Save()
        {
            var vaults = new System.Collections.Generic.List<RepositoryEntity>();

            this.storeVaults.Foreach((model, path, iter) =>
                                     {
                                         var value = model.GetValue(iter, MODEL_COLUMN_VALUE) as RepositoryEntity;

                                         if (value is null)
                                         {
                                             return false;
                                         }

                                         // Selected is written on every row's entity, and only
                                         // those left true are passed on. For example, three
                                         // vaults with only the second checked save a one-element
                                         // array, and none checked saves an empty array.
                                         value.Selected = (bool)this.storeVaults.GetValue(iter, MODEL_COLUMN_HAS_ACCESS);
                                         vaults.Add(value);
                                         return false;
                                     });

            this.user.UserSecurity.SaveRepositories(vaults.Where(r => r.Selected).ToArray());
            return true;
        }

        public void OptionChanged(string optionName, object option)
        {
            if (optionName == @"UserType" && option is UserType userType)
            {
                this.currentUserType = userType;
                this.SetControlStates();
            }
        }

        private void LoadSettings()
        {
            // Read once; each vault is matched by ID against this list, not by reference.
            var repositories = this.user.UserSecurity.GetRepositories();

            foreach (RepositoryEntity vault in this.DataSource.Context.Repositories)
            {
                this.storeVaults.AppendValues(
                                              repositories.Any(s => s.ID == vault.ID),
                                              vault.SmallImage.ToPixbuf(),
                                              vault.Name,
                                              vault.Description,
                                              vault);
            }
        }

        private void SetControlStates()
        {
            UserType currentUserType = this.currentUserType;

            // The admin notice and the vault frame are shown in turn: one is visible exactly when
            // the other is hidden.
            this.scrolledWindowAdmin.Visible = currentUserType == UserType.Administrator;

            this.butSelectAll.Sensitive = currentUserType != UserType.Administrator;
            this.butUnselectAll.Sensitive = currentUserType != UserType.Administrator;

            this.frameVaults.Visible = currentUserType != UserType.Administrator;
        }

        /// <summary>
        /// No row is locked here, so select all and unselect all change every vault.
        /// </summary>
        private void OnSelectAll(object sender, EventArgs args)
        {
            this.storeVaults.Foreach((model, path, iter) =>
                                     {
                                         model.SetValue(iter, MODEL_COLUMN_HAS_ACCESS, true);
                                         return false;
                                     });
        }

        private void OnUnselectAll(object sender, EventArgs args)
        {
            this.storeVaults.Foreach((model, path, iter) =>
                                     {
                                         model.SetValue(iter, MODEL_COLUMN_HAS_ACCESS, false);
                                         return false;
                                     });
        }

        /// <summary>
        /// Flips the clicked row's access flag; a path that does not resolve or a missing flag
        /// leaves the row unchanged.
        /// </summary>
        private void OnToggleHasAccess(object sender, ToggledArgs args)
        {
            if (!this.storeVaults.GetIterFromString(out TreeIter iter, args.Path))
            {
                return;
            }

            if (this.storeVaults.GetValue(iter, MODEL_COLUMN_HAS_ACCESS) is not bool enabled)
            {
                return;
            }

            this.storeVaults.SetValue(iter, MODEL_COLUMN_HAS_ACCESS, !enabled);
        }
    }
}
