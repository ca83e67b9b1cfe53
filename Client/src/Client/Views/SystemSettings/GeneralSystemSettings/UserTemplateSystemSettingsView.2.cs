/*
 * Edits the first user template in a data source's settings. The constructor binds the widgets,
 * LoadSettings fills the user-type and offline-mode combos, the checkboxes and the default vault
 * IDs from the edit copy of the settings, and SetControlStates then applies the rules that depend
 * on them. Changing the user type reruns SetControlStates, which keeps drag and drop checked and
 * locked for centralized users. The vault button opens a selection dialog over repositories
 * fetched while loading and keeps its result in a field. Save copies that field and every
 * control's value back, and creates a template if the settings have none.
 */
namespace Client.Views.SystemSettings.GeneralSystemSettings
{
    using System;
    using System.Linq;
    using Client.Helpers;
    using Client.Utils;
    using Client.Views.Connections;
    using Client.Windows.Select;
    using Daldevel;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business.DataSources;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.Entities;
    using Daldevel.RemoteDesktopManager.Managers;
    using Gtk;
    using Business = Daldevel.RemoteDesktopManager.Business;

    public class UserTemplateSystemSettingsView : BaseSystemSettingsView
    {
        /// <summary>
        /// Both getters read the enum value from column 1 of their combo's model.
        /// </summary>
        private const Int32 COMBOBOX_COLUMN_VALUE = 1;

        [Builder.Object] private readonly Gtk.Grid gridContainedDatabaseUser;
        [Builder.Object] private readonly Gtk.CheckButton chkAllowDragAndDrop;
        [Builder.Object] private readonly Gtk.CheckButton chkContainedDatabaseUser;
        [Builder.Object] private readonly Gtk.ComboBox cbOfflineMode;
        [Builder.Object] private readonly Gtk.ComboBox cbUserType;
        [Builder.Object] private readonly Gtk.Button butContainedDatabaseUserHelp;
        [Builder.Object] private readonly Gtk.Button butUserDefaultVault;
        [Builder.Object] private readonly Gtk.CheckButton chkDisableUserVault;

        private readonly BaseConnectionDataSource dataSource;
        private Guid[] userDefaultVaultIDs;
        private RepositoryEntity[] repositoryEntities;

        public UserTemplateSystemSettingsView(BaseConnectionDataSource dataSource) :
            this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        private UserTemplateSystemSettingsView(BaseConnectionDataSource dataSource,
            Builder builder) : base(builder.GetRawOwnedObject("UserTemplateSystemSettingsView"))
        {
            // Fields marked Builder.Object are bound by this call, so nothing below may touch a
            // widget before it runs.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Must be assigned before LoadSettings, which reads this.dataSource for the repository
            // list; SetControlStates runs last because it reads the user type that the load just
            // selected.
            this.dataSource = dataSource;
            LoadSettings(this.dataSource);
            SetControlStates();
        }

        private OfflineMode CurrentOfflineMode
        {
            get
            {
                // With no active row the getter falls back to Disabled, so Save still writes a
                // value.
                if (this.cbOfflineMode.GetActiveIter(out Gtk.TreeIter iter))
                {
                    return (OfflineMode)this.cbOfflineMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return OfflineMode.Disabled;
            }
        }

        private UserType CurrentUserType
        {
            get
            {
                if (this.cbUserType.GetActiveIter(out Gtk.TreeIter iter))
                {
                    return  (UserType)this.cbUserType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                // With no active row the user type falls back to Database.
                return UserType.Database;
            }
        }

        public override Boolean Save(DataSourceSettings dataSourceSettings)
        {
            // Only the first template in the array is read or written; any later ones are left
            // untouched.
            var userInfoTemplate = dataSourceSettings.UserTemplatesArray.FirstOrDefault();

            if (userInfoTemplate == null)
            {
                // When the settings hold no template, a new one is created and the array is
                // replaced by a one-element array holding it.
                userInfoTemplate =  new UserInfoTemplate();
                dataSourceSettings.UserTemplatesArray = new[] { userInfoTemplate };
            }

            userInfoTemplate.UserType = CurrentUserType;

            userInfoTemplate.CustomSecurity.OfflineMode = this.CurrentOfflineMode;
            userInfoTemplate.CustomSecurity.AllowDragAndDrop = this.chkAllowDragAndDrop.Active;
            userInfoTemplate.CustomSecurity.ContainedDatabaseUser = this.chkContainedDatabaseUser.Active;
            // The checkbox is phrased as a restriction, so its state is inverted: checked means no
            // user vault access.
            userInfoTemplate.HasUserVaultAccess = !this.chkDisableUserVault.Active;
            // Holds the IDs loaded from the template unless the vault dialog has been confirmed
            // since.
            userInfoTemplate.UserDefaultVaultIDs = this.userDefaultVaultIDs;

            return true;
        }

        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            var settings = dataSource.GetEditDataSourceSettings();

            // Settings with no template are shown with a new template's defaults.
            var userInfoTemplate = settings.UserTemplatesArray.FirstOrDefault() ?? new UserInfoTemplate();

            var isCentralizedUser = userInfoTemplate.UserType == UserType.Centralized;

            // WindowsUserGroup is not offered.
            this.cbUserType.PopulateLocalized<UserType>(value => value == userInfoTemplate.UserType, new[] { UserType.WindowsUserGroup });

            var currentOfflineMode = userInfoTemplate.CustomSecurity.OfflineMode;

            // As with the user types, Auto is left out of the offline modes offered.
            this.cbOfflineMode.PopulateLocalized<OfflineMode>(value => value == currentOfflineMode, new[] { OfflineMode.Auto });

            this.chkAllowDragAndDrop.Active = userInfoTemplate.CustomSecurity.AllowDragAndDrop;
            this.chkContainedDatabaseUser.Active = userInfoTemplate.CustomSecurity.ContainedDatabaseUser;
            this.chkDisableUserVault.Active = !userInfoTemplate.HasUserVaultAccess;

            // A centralized user gets drag and drop checked, whatever was stored; SetControlStates
            // also makes the box insensitive.
            if (isCentralizedUser)
            {
                this.chkAllowDragAndDrop.Active = true;
            }

            // The repositories, Item1 of the returned tuple, are fetched once here and reused each
            // time the default-vault dialog opens.
            this.repositoryEntities = this.dataSource.Security.GetRepositories(true).Item1;
            this.userDefaultVaultIDs = userInfoTemplate.UserDefaultVaultIDs;
        }

        private void SetControlStates()
        {
            var isCentralizedUser = CurrentUserType == UserType.Centralized;
            
            // Switching away from Centralized makes the box editable again but leaves it checked.
            chkAllowDragAndDrop.Sensitive = !isCentralizedUser;
            if (isCentralizedUser)
            {
                this.chkAllowDragAndDrop.Active = true;
            }

            // Without a data source the capability-dependent rows keep the visibility set in the
            // builder file.
            if (this.dataSource == null)
            {
                return;
            }

            this.gridContainedDatabaseUser.Visible = this.dataSource.Security.IsContainedDatabaseUserSupported;
            this.chkDisableUserVault.Visible = this.dataSource.IsUserVaultRestrictionSupported;
            this.butUserDefaultVault.Visible = this.dataSource.IsDefaultVaultSupported;
        }

        private void OnContainedDatabaseUserHelp(object sender, EventArgs args)
        {
            // Opens an external help page on contained database users, tagged with the help
            // campaign.
            TrackingManager.OpenUrl(string.Format("https://docs.microsoft.com/en-us/sql/relational-databases/security/contained-database-users-making-your-database-portable"),TrackingManager.CampaignHelp);
        }

        private void OnUserDefaultVault(object sender, EventArgs args)
        {
            // The dialog starts from the current IDs and is disposed when the method exits; any
            // response other than Ok leaves the IDs unchanged.
            using var form = new SelectUserDefaultVaultWindow(this.repositoryEntities, this.userDefaultVaultIDs);

            if (form.Run() != (Int32)ResponseType.Ok)
            {
                return;
            }

            this.userDefaultVaultIDs = form.UserDefaultVaultIDs;
        }

        private void OnUserTypeChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }
    }
}
