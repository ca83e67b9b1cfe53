/*
 * Applies the same edits to a batch of users in a modal dialog: an offline mode, an authentication
 * type and a copy of the account email into the login email, each enabled by its own check box.
 * Combo boxes are filled once at construction, and control visibility and sensitivity are
 * recomputed from the data source and the check boxes on each toggle. On OK, Save changes the user
 * entities in place and records each touched user once, and ChangedUsers hands back that list as
 * an array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;

namespace Client.Windows.Management.User
{
	public partial class UserInfoBatchEditWindow : BaseModalDialog
	{
        /// <summary>
        /// Column of the combo box models that holds the enum value; both Current properties cast
        /// the value read from it.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        [Builder.Object] private readonly Label lblOfflineMode;
        [Builder.Object] private readonly Label lblAuthenticationType;
        
        [Builder.Object] private readonly CheckButton chkOverrideOfflineMode;
        [Builder.Object] private readonly CheckButton chkOverrideAuthenticationType;
        [Builder.Object] private readonly CheckButton chkCopyEmailToLoginEmail;

        [Builder.Object] private readonly ComboBox cbOfflineMode;
        [Builder.Object] private readonly ComboBox cbAuthenticationType;
        
        private readonly BaseConnectionDataSource dataSource;
        private readonly UserEntity[] users;
        private readonly List<UserEntity> changedUsers = new List<UserEntity>();


		public UserInfoBatchEditWindow(UserEntity[] users, BaseConnectionDataSource dataSource) : this(users, dataSource, BuilderHelper.CreateBuilder())
		{
		}

		private UserInfoBatchEditWindow(UserEntity[] users, BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("UserInfoBatchEditWindow"))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

            this.users = users;
            this.dataSource = dataSource;

			LoadSettings();
			SetControlStates();
		}

		public UserEntity[] ChangedUsers { get => changedUsers.ToArray(); }
		
        /// <summary>
        /// Falls back to FollowGlobal when no row is active in the combo box.
        /// </summary>
        private OfflineMode CurrentOfflineMode
		{
			get
			{
                if (cbOfflineMode.GetActiveIter(out TreeIter iter))
                {
	                return (OfflineMode) cbOfflineMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }
                
                return OfflineMode.FollowGlobal;
			}
		}
		
        /// <summary>
        /// Falls back to DirectoryServer when no row is active, which includes the case where the
        /// combo was never filled because no server types are supported.
        /// </summary>
        private ServerUserType CurrentAuthenticationType
		{
			get
			{
				if (cbAuthenticationType.GetActiveIter(out TreeIter iter))
				{
					return (ServerUserType) cbAuthenticationType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

                return ServerUserType.DirectoryServer;
			}
		}

        /// <summary>
        /// Keeps changedUsers free of duplicates, since one user can match several of the checks in
        /// Save.
        /// </summary>
        private void AddToChangedUsers(UserEntity userEntity)
        {
            if (!changedUsers.Contains(userEntity))
            {
                changedUsers.Add(userEntity);
            }
        }

        /// <summary>
        /// Each enabled option is applied independently to every user. For example, with the
        /// offline mode and email copy boxes both checked and a user who has an email, both edits
        /// are applied but the user is listed only once.
        /// </summary>
        private void Save()
        {
            users.ForEach(u =>
            {
	            if (chkOverrideOfflineMode.Active)
	            {
		            // The custom security settings are read as an object, changed, and written
		            // back as XML, so other settings in that object are kept.
		            CustomSecurity customSecurity = u.UserSecurity.GetCustomSecurityObject();
		            customSecurity.OfflineMode = CurrentOfflineMode;
		            u.UserSecurity.CustomSecurity = customSecurity.ToXml();

		            AddToChangedUsers(u);
	            }

	            // Only users whose server user type is flagged as assumed get the new
	            // authentication type; other users are left as they are.
	            if (chkOverrideAuthenticationType.Active && u.UserSecurity.IsServerUserTypeAssumed)
	            {
		            u.UserSecurity.ServerUserType = CurrentAuthenticationType;

		            AddToChangedUsers(u);
	            }

	            // Users with a null or empty account email are skipped, so an existing login email
	            // is not overwritten with nothing.
	            if (chkCopyEmailToLoginEmail.Active && !string.IsNullOrEmpty(u.UserAccount.Email))
	            {
		            u.UserSecurity.LoginEmail = u.UserAccount.Email;
		            AddToChangedUsers(u);
	            }    
            });
        }

        private void LoadSettings()
        {
	        // Disable is the value preselected in the offline mode combo.
	        WidgetUtils.PopulateLocalized(cbOfflineMode, value => value == OfflineMode.Disable, new[] { OfflineMode.FillRequestServer });
			
	        ServerUserType[] serverTypes = dataSource.Security.SupportedServerUserTypes();

	        // With no supported server types the authentication combo stays empty.
	        if (serverTypes.IsEmpty())
	        {
		        return;
	        }
	        
	        // The first supported server type is preselected.
	        WidgetUtils.PopulateLocalizedFromList<ServerUserType>(cbAuthenticationType, serverTypes, value => value == serverTypes[0]);
        }

		private void SetControlStates()
		{
            // The authentication type controls are shown only when the data source supports user
            // profiles.
            lblAuthenticationType.Visible = cbAuthenticationType.Visible = chkOverrideAuthenticationType.Visible = dataSource.Security.IsUserProfileSupported;
			// Reads the global ConnectionManager.DataSource rather than the dataSource field to
			// decide whether email copying is offered.
			chkCopyEmailToLoginEmail.Visible = ConnectionManager.DataSource.DataSourceType == DataSourceType.DaldevelServer;

            // Each combo and its label are enabled only while their override box is checked;
            // OnToggle reruns this on every toggle.
            cbOfflineMode.Sensitive = chkOverrideOfflineMode.Active;
            lblOfflineMode.Sensitive = chkOverrideOfflineMode.Active;

            lblAuthenticationType.Sensitive = chkOverrideAuthenticationType.Active;
            cbAuthenticationType.Sensitive = chkOverrideAuthenticationType.Active;
		}


		#region Event Handlers

		private void OnToggle(object sender, EventArgs args)
		{
			SetControlStates();
		}
		
		/// <summary>
		/// Save changes the user entities before the dialog answers Ok, so ChangedUsers is already
		/// filled when the caller handles the response.
		/// </summary>
		private void OnOk(object sender, EventArgs args)
        {
            Save();
            
			this.Respond(ResponseType.Ok);
			this.Hide();
		}

		#endregion
	}
}
