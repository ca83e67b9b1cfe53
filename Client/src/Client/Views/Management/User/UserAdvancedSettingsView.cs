/*
 * Shows a user's advanced security options in GTK widgets: offline mode, the drag-and-drop
 * permission, disabling database user management and turning off user vault access. The
 * constructor binds the widgets, records the user type and a starting authentication type, fills
 * the widgets from the user's custom security object and then sets what is visible. Sibling pages
 * report changes of user type, authentication type and database-login creation through
 * OptionChanged, which updates the fields that SetControlStates and Save read. Save copies the
 * widget state into a custom security object and stores it on the user as XML.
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
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using Builder = Gtk.Builder;

namespace Client.Views.Management.User
{
    public class UserAdvancedSettingsView : BaseView, ISettingPage, IEngine, IOptionChangeAware
    {
        /// <summary>
        /// Model column that holds each row's enum value; both current-value getters and
        /// SetPermissionRightValue read from it.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        [Builder.Object] private readonly Frame frameSettings;
        [Builder.Object] private readonly Box boxDisableUserManagement;
        [Builder.Object] private readonly Box boxWarning;
        [Builder.Object] private readonly ComboBox cbOfflineMode;
        [Builder.Object] private readonly ComboBox cbAllowDragAndDrop;
        [Builder.Object] private readonly CheckButton chkDisableDatabaseUserManagement;
        [Builder.Object] private readonly CheckButton chkDisableUserVaultAccess;

        private readonly UserEntity user;
        private readonly bool isNew;

        /// <summary>
        /// Set as a side effect of GetInitialAuthenticationType; true when the data source supports
        /// exactly one server user type, WebLogin.
        /// </summary>
        private bool isLegacy = false;
        private CustomSecurity customSecurity;
        private UserType currentUserType;
        private ServerUserType currentAuthenticationType;
        /// <summary>
        /// Starts true and changes only through OptionChanged; Save reads it only for new users, in
        /// place of the hidden checkbox.
        /// </summary>
        private bool createDatabaseLoginSlashUser;

        public UserAdvancedSettingsView(ConnectionEngine engine, UserEntity user, bool isNew)
            : this(engine, user, isNew, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Autoconnect fills the Builder.Object fields, so it has to run before anything touches
        /// the widgets.
        /// </summary>
        private UserAdvancedSettingsView(ConnectionEngine engine, UserEntity user, bool isNew, Builder builder)
            : base(engine, builder.GetRawOwnedObject(nameof(UserAdvancedSettingsView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.isNew = isNew;
            this.user = user;

            currentUserType = user.UserSecurity.IsAdministrator ? UserType.Administrator : UserType.Standard;
            // Reads Engine.DataSource through the base class and also sets isLegacy.
            currentAuthenticationType = GetInitialAuthenticationType();
            createDatabaseLoginSlashUser = true;

            boxWarning.Add(new InfoTextView()
            {
                Text = UIResources.lblDisableSqlUserManagementText
            });

            // Widgets are filled before visibility is set, so SetControlStates always works on
            // loaded controls.
            LoadSettings();
            SetControlStates();
        }

        private OfflineMode CurrentOfflineMode
        {
            get
            {
                // With no active row the getter falls back to Deny instead of failing.
                if (cbOfflineMode.GetActiveIter(out TreeIter iter))
                {
                    return (OfflineMode)cbOfflineMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return Daldevel.RemoteDesktopManager.OfflineMode.Deny;
            }
        }

        private PermissionRightValue CurrentAllowDragAndDrop
        {
            get
            {
                if (cbAllowDragAndDrop.GetActiveIter(out TreeIter iter))
                {
                    return (PermissionRightValue)cbAllowDragAndDrop.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return PermissionRightValue.Deny;
            }
        }

        private bool CanAllowDragAndDrop
        {
            get => CurrentAllowDragAndDrop == PermissionRightValue.Allow;
            // The getter is true only for Allow; the setter selects the Allow or Deny row.
            set { SetPermissionRightValue(cbAllowDragAndDrop, value); }
        }

        private BaseConnectionDataSource DataSource => Engine.DataSource;

        public bool Save()
        {
            // Save starts again from the user's current custom security object and overwrites only
            // the fields below before it serializes the object back.
            customSecurity = user.UserSecurity.GetCustomSecurityObject();

            customSecurity.OfflineMode = CurrentOfflineMode;
            customSecurity.AllowDragAndDrop = CanAllowDragAndDrop;

            // The `is ... or ...` pattern binds tighter than &&, so the flag needs one of the two
            // Windows-style authentication types. For a new user it is the inverse of
            // createDatabaseLoginSlashUser: WindowsLoginSlashUser with creation false gives true.
            // For an existing user it follows the checkbox.
            customSecurity.DisableSqlUserManagement = currentAuthenticationType is ServerUserType.WindowsLoginSlashUser or ServerUserType.SecurityIdentifier
                                                      && (isNew ? !createDatabaseLoginSlashUser : chkDisableDatabaseUserManagement.Active);
            user.UserSecurity.HasUserVaultAccess = !chkDisableUserVaultAccess.Active;

            user.UserSecurity.CustomSecurity = customSecurity.ToXml();

            return true;
        }

        /// <summary>
        /// Unknown option names are ignored, and a value of the wrong type returns without changing
        /// state or refreshing controls.
        /// </summary>
        public void OptionChanged(string optionName, object option)
        {
            switch (optionName)
            {
                case nameof(UserType):
                {
                    if (option is not UserType userType)
                    {
                        return;
                    }

                    currentUserType = userType;
                    SetControlStates();

                    break;
                }
                case "AuthenticationType":
                {
                    if (option is not ServerUserType serverUserType)
                    {
                        return;
                    }

                    currentAuthenticationType = serverUserType;
                    SetControlStates();

                    break;
                }
                case "CreateDatabaseLoginSlashUser":
                {
                    if (option is not bool value)
                    {
                        return;
                    }

                    createDatabaseLoginSlashUser = value;
                    SetControlStates();

                    break;
                }
            }
        }

        private ServerUserType GetInitialAuthenticationType()
        {
            var srvUserType = DataSource.Security.SupportedServerUserTypes();
            // Example: supported types [WebLogin] make this true; [WebLogin, Group], null or empty
            // make it false.
            isLegacy = !ArrayUtils.IsNullOrEmpty(srvUserType) && srvUserType.Length == 1 && srvUserType[0] == ServerUserType.WebLogin;

            ServerUserType initialUserType;

            if (user.UserSecurity.AuthenticationType.HasValue)
            {
                initialUserType = user.UserSecurity.ServerUserType;

                // A new user still marked as Group, on a server with exactly one supported type,
                // is moved to that single type.
                if (isNew && srvUserType != null && srvUserType.Length == 1 && initialUserType == ServerUserType.Group)
                {
                    initialUserType = srvUserType.First();
                }
            }
            else
            {
                // With no stored authentication type the first supported type is used, or WebLogin
                // when the server reports none.
                initialUserType = ArrayUtils.IsNullOrEmpty(srvUserType) ? ServerUserType.WebLogin : srvUserType.First();
            }

            // Legacy mode overrides every earlier choice.
            if (isLegacy)
            {
                initialUserType = ServerUserType.WebLogin;
            }

            return initialUserType;
        }

        private void LoadSettings()
        {
            UserType userType = currentUserType;
            customSecurity = user.UserSecurity.GetCustomSecurityObject();

            // The predicate matches the stored offline mode, so that row becomes the initial
            // choice.
            cbOfflineMode.PopulateLocalized<OfflineMode>(value => value == customSecurity.OfflineMode, new[]
            {
                OfflineMode.All
            });

            cbAllowDragAndDrop.PopulateLocalized<PermissionRightValue>(
                value => value == PermissionRightValue.Deny,
                new[] { PermissionRightValue.Default, PermissionRightValue.Inherited }
            );

            // Administrators are always loaded as Allow whatever is stored; for others the stored
            // flag picks Allow or Deny, which replaces the Deny preset above.
            CanAllowDragAndDrop = (userType == UserType.Administrator) || customSecurity.AllowDragAndDrop;

            chkDisableDatabaseUserManagement.Active = customSecurity.DisableSqlUserManagement;
            chkDisableUserVaultAccess.Active = !user.UserSecurity.HasUserVaultAccess;
        }

        private void SetControlStates()
        {
            ServerUserType authenticationType = currentAuthenticationType;

            // Shown only for existing users on data sources that support the option and with a
            // Windows-style authentication type; new users rely on createDatabaseLoginSlashUser
            // instead.
            boxDisableUserManagement.Visible = DataSource.IsDisableSqlUserManagementSupported &&
                                               !isNew &&
                                               authenticationType is ServerUserType.WindowsLoginSlashUser or ServerUserType.SecurityIdentifier;
        }

        /// <summary>
        /// Does nothing when the model is not a ListStore; if no row holds the value, the current
        /// selection stays.
        /// </summary>
        private void SetPermissionRightValue(ComboBox combo, bool value)
        {
            if (combo.Model is not ListStore store)
            {
                return;
            }

            PermissionRightValue permissionRightValue = (value == true) ? PermissionRightValue.Allow : PermissionRightValue.Deny;
            store.Foreach((model, path, iter) =>
            {
                // Equals compares the enum with the boxed value from the model, so a match needs
                // that column to hold PermissionRightValue values.
                if (permissionRightValue.Equals(model.GetValue(iter, COMBOBOX_COLUMN_VALUE)))
                {
                    combo.SetActiveIter(iter);
                }

                // Returning false keeps Foreach visiting every row.
                return false;
            });
        }
    }
}
