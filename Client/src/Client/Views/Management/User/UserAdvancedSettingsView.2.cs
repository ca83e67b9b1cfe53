/*
 * Edits a user's advanced security options: offline mode, drag and drop, database user management
 * and user vault access. The constructor works out the starting user type and authentication type,
 * fills the controls from the user's stored custom security, and then sets which controls are
 * visible. OptionChanged takes the user type, authentication type and database-login choice from
 * outside and refreshes visibility. Save writes the controls back into the user entity,
 * serializing custom security to XML; it does not touch the data source.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Gtk;
using Daldevel.Utils;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Management.User
{
    public class UserAdvancedSettingsView : Grid, ISettingPage, IOptionChangeAware
    {
        /// <summary>
        /// Model column that holds the enum value behind each combo box row; both combo getters and
        /// SetPermissionRightValue read this column.
        /// </summary>
        const int COMBOBOX_COLUMN_VALUE = 1;

        [UI] private readonly Frame frameSettings;
        [UI] private readonly Box boxDisableUserManagement;
        [UI] private readonly Box boxWarning;

        [UI] private readonly ComboBox cbOfflineMode;
        [UI] private readonly ComboBox cbAllowDragAndDrop;
        [UI] private readonly CheckButton chkDisableDatabaseUserManagement;
        [UI] private readonly CheckButton chkDisableUserVaultAccess;
        private readonly BaseConnectionDataSource dataSource;
        private readonly UserEntity user;
        private readonly bool isNew;
        /// <summary>
        /// Set as a side effect of GetInitialAuthenticationType; true when the data source supports
        /// exactly one server user type and it is File.
        /// </summary>
        private bool isLegacy;

        private CustomSecurity customSecurity;
        private UserType currentUserType;
        private ServerUserType currentAuthenticationType;
        /// <summary>
        /// Used only for new users; Save stores its inverse as DisableSqlUserManagement.
        /// </summary>
        private bool createDatabaseLoginSlashUser;

        public UserAdvancedSettingsView(UserEntity user, BaseConnectionDataSource dataSource, bool isNew) : this(user, dataSource, isNew, BuilderHelper.CreateBuilder())
        {
        }

        private UserAdvancedSettingsView(UserEntity user, BaseConnectionDataSource dataSource, bool isNew, Builder builder) : base(builder.GetRawOwnedObject("UserAdvancedSettingsView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.isNew = isNew;
            this.user = user;
            this.dataSource = dataSource;
            this.currentUserType = user.UserSecurity.IsAdministrator ? UserType.Administrator : UserType.User;
            // Must run before anything reads isLegacy, because this call is what assigns it.
            this.currentAuthenticationType = GetInitialAuthenticationType();
            // Defaults to true, so a new user gets DisableSqlUserManagement false unless
            // OptionChanged later reports false.
            this.createDatabaseLoginSlashUser = true;

            this.boxWarning.Add(new InfoTextView
            {
                Text = Daldevel.RemoteDesktopManager.Properties.UIResources.lblDisableSqlUserManagementText
            });

            // LoadSettings runs before SetControlStates so the controls are filled before
            // visibility is decided.
            LoadSettings();
            SetControlStates();
        }

        private OfflineMode CurrentOfflineMode
        {
            get
            {
                if (this.cbOfflineMode.GetActiveIter(out var iter))
                {
                    return (OfflineMode)this.cbOfflineMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                // With no active row this returns the enum's zero value.
                return default(OfflineMode);
            }
        }

        private PermissionRightValue CurrentAllowDragAndDrop
        {
            get
            {
                if (this.cbAllowDragAndDrop.GetActiveIter(out var iter))
                {
                    return (PermissionRightValue)this.cbAllowDragAndDrop.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return PermissionRightValue.Never;
            }
        }

        /// <summary>
        /// True only when the Custom row is selected. Setting it selects the Custom row for true
        /// and the Never row for false.
        /// </summary>
        private bool CanAllowDragAndDrop
        {
            get => CurrentAllowDragAndDrop == PermissionRightValue.Custom;
            set { this.SetPermissionRightValue(this.cbAllowDragAndDrop, value); }
        }


        public bool Save()
        {
            // Re-reads custom security from the user, so the stored values are the base and only
            // the fields set below change.
            customSecurity = user.UserSecurity.GetCustomSecurityObject();

            customSecurity.OfflineMode = CurrentOfflineMode;
            customSecurity.AllowDragAndDrop = CanAllowDragAndDrop;

            // Only Windows or AzureActiveDirectory authentication can disable SQL user management.
            // A new user takes the inverse of createDatabaseLoginSlashUser, while an existing user
            // takes the checkbox. Example: a new user with Windows authentication whose
            // CreateDatabaseLoginSlashUser was reported false gets true.
            customSecurity.DisableSqlUserManagement = (currentAuthenticationType == ServerUserType.Windows || currentAuthenticationType == ServerUserType.AzureActiveDirectory) && (isNew ? !createDatabaseLoginSlashUser : this.chkDisableDatabaseUserManagement.Active);

            user.UserSecurity.HasUserVaultAccess = !this.chkDisableUserVaultAccess.Active;

            user.UserSecurity.CustomSecurity = customSecurity.ToXml();

            // Always succeeds; nothing here can reject the page.
            return true;
        }

        /// <summary>
        /// Recognized names with a matching value type update state and then refresh visibility. An
        /// unknown name, or a value of the wrong type, returns early without refreshing.
        /// </summary>
        public void OptionChanged(string optionName, object option)
        {
            switch (optionName)
            {
                case "UserType" when option is UserType type:
                    this.currentUserType = type;
                    break;
                case "AuthenticationType" when option is ServerUserType type:
                    this.currentAuthenticationType = type;
                    break;
                case "CreateDatabaseLoginSlashUser" when option is bool b:
                    this.createDatabaseLoginSlashUser = b;
                    break;
                default:
                    return;
            }

            SetControlStates();
        }

        /// <summary>
        /// Uses the user's stored type when it has one. A new user stored as Database switches to
        /// the only supported type when exactly one is supported; for example, supported [Windows]
        /// gives Windows. With no stored type, it takes the first supported type, or File if none
        /// are listed. Legacy data sources always end on File.
        /// </summary>
        private ServerUserType GetInitialAuthenticationType()
        {
            var supportedServerUserTypes = dataSource.Security.SupportedServerUserTypes();

            isLegacy = !ArrayUtils.IsNullOrEmpty(supportedServerUserTypes) && supportedServerUserTypes.Length == 1 && supportedServerUserTypes[0] == ServerUserType.File;

            ServerUserType initialType;
            if (user.UserSecurity.AuthenticationType.HasValue)
            {
                initialType = user.UserSecurity.ServerUserType;
                if (isNew && supportedServerUserTypes != null && supportedServerUserTypes.Length == 1 && initialType == ServerUserType.Database)
                {
                    initialType = supportedServerUserTypes.First();
                }
            }
            else
            {
                initialType = ArrayUtils.IsNullOrEmpty(supportedServerUserTypes) ? ServerUserType.File : supportedServerUserTypes.First();
            }

            if (isLegacy)
            {
                initialType = ServerUserType.File;
            }

            return initialType;
        }

        private void LoadSettings()
        {
            var userType = this.currentUserType;

            this.customSecurity = user.UserSecurity.GetCustomSecurityObject();

            this.cbOfflineMode.PopulateLocalized(value => value == this.customSecurity.OfflineMode, new[] { OfflineMode.NotRestricted });

            this.cbAllowDragAndDrop.PopulateLocalized(value => value == PermissionRightValue.Never, new[] { PermissionRightValue.Default, PermissionRightValue.ReadOnly });

            // Administrators always get drag and drop, whatever the stored flag says. This
            // overrides the row chosen while populating.
            this.CanAllowDragAndDrop = userType == UserType.Administrator || customSecurity.AllowDragAndDrop;
            this.chkDisableDatabaseUserManagement.Active = this.customSecurity.DisableSqlUserManagement;
            this.chkDisableUserVaultAccess.Active = !this.user.UserSecurity.HasUserVaultAccess;
        }

        private void SetControlStates()
        {
            var authenticationType = this.currentAuthenticationType;
            // The checkbox is shown only to existing users, because new users are handled through
            // createDatabaseLoginSlashUser in Save.
            this.boxDisableUserManagement.Visible = dataSource.IsDisableSqlUserManagementSupported && !this.isNew && (authenticationType == ServerUserType.Windows || authenticationType == ServerUserType.AzureActiveDirectory);
        }

        private void SetPermissionRightValue(ComboBox combo, bool value)
        {
            // Models other than ListStore are left untouched.
            if (!(combo.Model is ListStore store))
            {
                return;
            }

            var permissionRightValue = value ? PermissionRightValue.Custom : PermissionRightValue.Never;
            // Every row is visited and each match is made active. If no row holds the value, the
            // current selection stays.
            store.Foreach(delegate (ITreeModel model, TreePath path, TreeIter iter)
            {
                if (permissionRightValue.Equals(model.GetValue(iter, COMBOBOX_COLUMN_VALUE)))
                {
                    combo.SetActiveIter(iter);
                }
                // Returning false keeps Foreach going over the remaining rows.
                return false;
            });
        }
    }
}
