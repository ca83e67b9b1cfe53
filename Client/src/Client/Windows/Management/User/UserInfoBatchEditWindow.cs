/*
 * A dialog that applies the same settings to a whole set of users at once. The constructor binds
 * the widgets from the builder, fills the offline-mode and authentication-type combo boxes, and
 * sets which controls are visible and enabled. Each toggle re-runs that enable logic through
 * OnToggle. On OK, Save goes through every user, applies each override whose check box is on, and
 * records each changed user once. Callers then read ChangedUsers. Save only changes the UserEntity
 * objects that were passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Client.Windows.Management.User
{
    public class UserInfoBatchEditWindow : BaseModalDialog
    {
        /// <summary>
        /// Index of the model column that the Current* properties read back and cast to the enum.
        /// It must match the column layout that PopulateLocalized and PopulateLocalizedFromList
        /// produce.
        /// </summary>
        const int COMBOBOX_COLUMN_VALUE = 1;
         
        private readonly BaseConnectionDataSource dataSource;
        /// <summary>
        /// Holds the users that Save actually modified, each listed only once. ChangedUsers returns
        /// a copy of it.
        /// </summary>
        private readonly List<UserEntity> changedUsers = new List<UserEntity>();
        /// <summary>
        /// The entities being edited. Save mutates them in place rather than copying them.
        /// </summary>
        private readonly UserEntity[] users;

#pragma warning disable 649

        [Builder.Object] private readonly Label lblOfflineMode;
        [Builder.Object] private readonly Label lblAuthenticationType;
        [Builder.Object] private readonly CheckButton chkOverrideOfflineMode;
        [Builder.Object] private readonly CheckButton chkOverrideAuthenticationType;
        [Builder.Object] private readonly CheckButton chkCopyEmailToLoginEmail;
        [Builder.Object] private readonly ComboBox cbOfflineMode;
        [Builder.Object] private readonly ComboBox cbAuthenticationType;

#pragma warning restore 649

        public UserInfoBatchEditWindow(UserEntity[] users, BaseConnectionDataSource dataSource) : 
            this(users, dataSource, BuilderHelper.CreateBuilder())
        {
        }

        private UserInfoBatchEditWindow(UserEntity[] users, BaseConnectionDataSource dataSource, Builder builder) : 
            base(builder.GetRawOwnedObject("UserInfoBatchEditWindow"))
        {
            // Autoconnect must come first, because every widget field is null until it runs.
            // LoadSettings reads dataSource, so the fields must also be assigned before
            // LoadSettings is called.
            builder.Autoconnect(this);
            this.Translate();
            this.users = users;
            this.dataSource = dataSource;
            LoadSettings();
            SetControlStates();
        }

        /// <summary>
        /// ToArray returns a new array, so callers cannot change the internal list through it.
        /// </summary>
        public UserEntity[] ChangedUsers => this.changedUsers.ToArray();

        /// <summary>
        /// Returns the value stored in the active row, or OfflineMode.None when no row is selected.
        /// </summary>
        private OfflineMode CurrentOfflineMode
        {
            get
            {
                if (this.cbOfflineMode.GetActiveIter(out var iter))
                {
                    return (OfflineMode)this.cbOfflineMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return OfflineMode.None;
            }
        }

        private ServerUserType CurrentAuthenticationType
        {
            get
            {
                // No active row gives Undefined, as happens when LoadSettings found no supported
                // server types and left this combo unfilled.
                if (this.cbAuthenticationType.GetActiveIter(out var iter))
                {
                    return (ServerUserType)this.cbAuthenticationType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return ServerUserType.Undefined;
            }
        }

        /// <summary>
        /// Deduplicates the list, so a user hit by two or three overrides appears once. For
        /// example, a user who gets both a new offline mode and a copied email is added by the
        /// first override and skipped by the second.
        /// </summary>
        private void AddToChangedUsers(UserEntity userEntity)
        {
            if (!this.changedUsers.Contains(userEntity))
                this.changedUsers.Add(userEntity);
        }

        private void Save()
        {
            // The three overrides are independent. Any combination may apply to a given user, and
            // a user matched by none is left out of changedUsers.
            this.users.ForEach(u =>
            {
                if (this.chkOverrideOfflineMode.Active)
                {
                    // The offline mode lives inside the custom security object, which is stored as
                    // XML. The object is read, changed, and serialized back into CustomSecurity.
                    var customSecurity = u.UserSecurity.GetCustomSecurityObject();
                    customSecurity.OfflineMode = this.CurrentOfflineMode;
                    u.UserSecurity.CustomSecurity = customSecurity.ToXml();
                    this.AddToChangedUsers(u);
                }

                // Only users whose server user type is flagged as assumed are changed. Other users
                // keep their type and are not counted as changed by this override.
                if (this.chkOverrideAuthenticationType.Active && u.UserSecurity.IsServerUserTypeAssumed)
                {
                    u.UserSecurity.ServerUserType = this.CurrentAuthenticationType;
                    this.AddToChangedUsers(u);
                }

                // Users with a null or empty account email are skipped, so an existing LoginEmail
                // is never replaced with an empty value.
                if (this.chkCopyEmailToLoginEmail.Active && !string.IsNullOrEmpty(u.UserAccount.Email))
                {
                    u.UserSecurity.LoginEmail = u.UserAccount.Email;
                    this.AddToChangedUsers(u);
                }
            });
        }

        private void LoadSettings()
        {
            // The predicate preselects Online as the default entry.
            this.cbOfflineMode.PopulateLocalized<OfflineMode>(value => value == OfflineMode.Online, new []{ OfflineMode.HistoryOnly });

            var serverTypes = this.dataSource.Security.SupportedServerUserTypes();

            // With no supported server types, the authentication combo stays empty and
            // CurrentAuthenticationType yields Undefined.
            if (serverTypes.IsEmpty())
            {
                return;
            }

            // Preselects the first supported type in the list.
            this.cbAuthenticationType.PopulateLocalizedFromList(serverTypes, value => value == serverTypes[0], null);
        }

        private void SetControlStates()
        {
            // The chained assignment gives the label, combo and check box the same visibility
            // flag.
            this.lblAuthenticationType.Visible = this.cbAuthenticationType.Visible = this.chkOverrideAuthenticationType.Visible = this.dataSource.Security.IsUserProfileSupported;
            // This reads the global ConnectionManager.DataSource, not the dataSource passed to the
            // constructor.
            this.chkCopyEmailToLoginEmail.Visible = ConnectionManager.DataSource.DataSourceType == DataSourceType.RemoteDesktopManagerOnline;
            // Each combo and its label are editable only while the matching override check box is
            // active. OnToggle re-evaluates this on every toggle.
            this.cbOfflineMode.Sensitive = this.chkOverrideOfflineMode.Active;
            this.lblOfflineMode.Sensitive = this.chkOverrideOfflineMode.Active;

            this.lblAuthenticationType.Sensitive = this.chkOverrideAuthenticationType.Active;
            this.cbAuthenticationType.Sensitive = this.chkOverrideAuthenticationType.Active;
        }

        /// <summary>
        /// Signal handler for the check boxes, wired up by builder.Autoconnect.
        /// </summary>
        private void OnToggle(object sender, EventArgs args) => this.SetControlStates();

        private void OnOk(object sender, EventArgs args)
        {
            // Save runs before Respond, so a caller that reads ChangedUsers after an Ok response
            // sees the result. Hide leaves the dialog undestroyed.
            this.Save();
            this.Respond(ResponseType.Ok);
            this.Hide();
        }
    }
}
