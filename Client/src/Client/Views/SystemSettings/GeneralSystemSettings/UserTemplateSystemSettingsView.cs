/*
 * Edits the default user template of the current data source. The constructor reads the first
 * stored template into the combo boxes and check buttons, then sets which controls are enabled or
 * visible. Save writes the widget values back into the first template of the given settings, and
 * creates that template if the array is empty. The default-vault IDs live in a field between those
 * two steps, and the vault dialog replaces them only when it closes with OK. Changing the user
 * type re-runs the control-state logic, so an Admin keeps drag and drop forced on.
 */
using System;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Client.Utils;
using Client.Windows.Select;

namespace Client.Views.SystemSettings.GeneralSystemSettings
{
    public class UserTemplateSystemSettingsView : BaseSystemSettingsView
    {
        /// <summary>
        /// Index of the combo-box model column that holds the enum value; both current-value
        /// properties cast what they read from this column.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;
        [Builder.ObjectAttribute]
        private readonly Grid gridContainedDatabaseUser;
        [Builder.ObjectAttribute]
        private readonly CheckButton chkAllowDragAndDrop;
        [Builder.ObjectAttribute]
        private readonly CheckButton chkContainedDatabaseUser;
        [Builder.ObjectAttribute]
        private readonly ComboBox cbOfflineMode;
        [Builder.ObjectAttribute]
        private readonly ComboBox cbUserType;
        [Builder.ObjectAttribute]
        private readonly Button butContainedDatabaseUserHelp;
        [Builder.ObjectAttribute]
        private readonly Button butUserDefaultVault;
        [Builder.ObjectAttribute]
        private readonly CheckButton chkDisableUserVault;

        public UserTemplateSystemSettingsView(ConnectionEngine engine) : this(BuilderHelper.CreateBuilder(), engine)
        {
        }

        private readonly BaseConnectionDataSource dataSource;
        /// <summary>
        /// Starts as the template's stored IDs, is replaced only when the default-vault dialog
        /// returns OK, and Save stores this array reference unchanged.
        /// </summary>
        private Guid[] userDefaultVaultIDs;
        private RepositoryEntity[] repositoryEntities;

        /// <summary>
        /// Autoconnect must run first so the widget fields are bound. The dataSource field is
        /// assigned before LoadSettings because LoadSettings reads repositories through the field,
        /// not its parameter. SetControlStates comes last because it reads the combo box that
        /// LoadSettings fills.
        /// </summary>
        private UserTemplateSystemSettingsView(Builder builder, ConnectionEngine engine) : base(engine, builder.GetRawOwnedObject("UserTemplateSystemSettingsView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            dataSource = engine.DataSource;
            LoadSettings(dataSource);
            SetControlStates();
        }

        private OfflineMode CurrentOfflineMode
        {
            get
            {
                if (cbOfflineMode.GetActiveIter(out TreeIter iter))
                {
                    return (OfflineMode)cbOfflineMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                // With no active row this returns Custom instead of failing on an unset iterator.
                return OfflineMode.Custom;
            }
        }

        private UserType CurrentUserType
        {
            get
            {
                if (cbUserType.GetActiveIter(out TreeIter iter))
                {
                    return (UserType)cbUserType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                // With no active row the type defaults to User, so the drag-and-drop box stays
                // enabled.
                return UserType.User;
            }
        }

        /// <summary>
        /// Only the first template is edited; any further templates in the array are left as they
        /// are. Always returns true.
        /// </summary>
        public override bool Save(DataSourceSettings dataSourceSettings)
        {
            UserInfoTemplate template = dataSourceSettings.UserTemplatesArray.FirstOrDefault();
            if (template == null)
            {
                template = new UserInfoTemplate();
                dataSourceSettings.UserTemplatesArray = new [] { template };
            }

            template.UserType = CurrentUserType;
            template.CustomSecurity.OfflineMode = CurrentOfflineMode;
            template.CustomSecurity.AllowDragAndDrop = chkAllowDragAndDrop.Active;
            template.CustomSecurity.ContainedDatabaseUser = chkContainedDatabaseUser.Active;
            template.HasUserVaultAccess = !chkDisableUserVault.Active;
            template.UserDefaultVaultIDs = userDefaultVaultIDs;

            return true;
        }

        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            var dataSourceSettings = dataSource.GetEditDataSourceSettings();
            // When no template is stored, a new one supplies the defaults the widgets show, and
            // Save later creates the real one.
            var userInfoTemplate = dataSourceSettings.UserTemplatesArray.FirstOrDefault() ?? new UserInfoTemplate();
            bool isAdmin = userInfoTemplate.UserType == UserType.Admin;

            WidgetUtils.PopulateLocalized(cbUserType, value => value == userInfoTemplate.UserType, new [] { UserType.Offline });
            WidgetUtils.PopulateLocalized(cbOfflineMode, value => value == userInfoTemplate.CustomSecurity.OfflineMode, new [] { OfflineMode.ReadOnly });

            chkAllowDragAndDrop.Active = userInfoTemplate.CustomSecurity.AllowDragAndDrop;
            chkContainedDatabaseUser.Active = userInfoTemplate.CustomSecurity.ContainedDatabaseUser;
            // The check box is inverted: checked means the template has no user vault access.
            chkDisableUserVault.Active = !userInfoTemplate.HasUserVaultAccess;

            // An Admin template always shows drag and drop as allowed, whatever is stored.
            if (isAdmin)
            {
                chkAllowDragAndDrop.Active = true;
            }

            // Item1 of the returned tuple holds the repositories offered in the default-vault
            // dialog.
            repositoryEntities = this.dataSource.Security.GetRepositories(true).Item1;
            userDefaultVaultIDs = userInfoTemplate.UserDefaultVaultIDs;
        }

        private void SetControlStates()
        {
            bool isAdmin = CurrentUserType == UserType.Admin;
            // Admins cannot turn drag and drop off, so the box is both disabled and forced on.
            // Saving then stores true for them.
            chkAllowDragAndDrop.Sensitive = !isAdmin;
            if (isAdmin)
            {
                chkAllowDragAndDrop.Active = true;
            }

            // The visibility checks below need the data source, so without one only the admin rule
            // is applied.
            if (dataSource == null)
            {
                return;
            }

            gridContainedDatabaseUser.Visible = dataSource.Security.IsContainedDatabaseUserSupported;
            chkDisableUserVault.Visible = dataSource.IsUserVaultRestrictionSupported;
            butUserDefaultVault.Visible = dataSource.IsDefaultVaultSupported;
        }

        private void OnContainedDatabaseUserHelp(object sender, EventArgs args)
        {
            TrackingManager.OpenUrl("https://docs.microsoft.com/en-us/sql/relational-databases/security/contained-database-users-making-your-database-portable", TrackingManager.CampaignHelp);
        }

        private void OnUserDefaultVault(object sender, EventArgs args)
        {
            // The dialog starts from the current IDs. Cancelling leaves the field unchanged, and
            // nothing is saved until Save runs.
            using (var window = new Windows.Select.SelectUserDefaultVaultWindow(repositoryEntities, userDefaultVaultIDs))
            {
                var response = (Gtk.ResponseType)window.Run();

                if (response != ResponseType.Ok)
                {
                    return;
                }

                userDefaultVaultIDs = window.UserDefaultVaultIDs;
            }
        }

        private void OnUserTypeChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }
    }
}
