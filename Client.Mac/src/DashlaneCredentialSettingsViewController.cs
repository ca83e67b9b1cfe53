/*
 * Backs the settings panel of a Dashlane credential entry. AwakeFromNib binds the two password
 * fields to the connection model's credentials, so edits reach the model as they are typed. The
 * browse action picks a username, password and device ID from either the user-level settings or
 * the entry's own fields, opens the vault and stores the chosen account on the entry.
 * OnBeforeOKClick validates the entry and then blanks the fields that the selected mode does not
 * keep.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Client;
using Client.Controls;
using PasswordManagerAccess.Dashlane;
using System;
using System.Windows.Forms;
using DashlaneHelper = Daldevel.RemoteDesktopManager.Business.DashlaneHelper;

namespace Daldevel.RemoteDesktopManager
{
	[EditorForTypeDescriptor(typeof(DashlaneCredentialResolverConnectionTypeDescriptor))]
	[Register("DashlaneCredentialSettingsViewController")]
	public class DashlaneCredentialSettingsViewController : BaseSettingsViewController
	{
		/// <summary>
		/// Backing field for the pvPassword outlet; the nib loader assigns it through the property
		/// setter.
		/// </summary>
		private RDMPasswordView pwView;
		private RDMPasswordView ukiView;
		
		public DashlaneCredentialSettingsViewController(nint handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public DashlaneCredentialSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public DashlaneCredentialSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "DashlaneCredentialSettings", NSBundle.MainBundle)
		{
		}

        #region Exposed Outlets

		[Outlet]
		RDMPasswordView pvPassword
		{
			get { return pwView; }
			set { pwView = value; }
		}

		[Outlet]
		RDMPasswordView pvUKI
		{
			get { return ukiView; }
			set { ukiView = value; }
		}

		/// <summary>
		/// Disposes each outlet that is still assigned and nulls it, so a second call does nothing.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}

			if (pvUKI != null)
			{
				pvUKI.Dispose();
				pvUKI = null;
			}
		}

        #endregion
		
		// ------------------------------------------------------------
		
		#region Exposed Actions

		[Action("butBrowseDashlaneAccountsClick:")]
		private void BrowseDashlaneAccountsClick(NSObject sender)
		{
			string username;
			string encPassword;
			string deviceId;

			// The user-level settings replace the entry's own username, password and device ID
			// when this flag is set.
			if (this.ConnectionModel.Credentials.DashlaneUseMyAccountSettings)
			{
				// If any of the three user-level values is empty, the account settings dialog
				// opens; a false result aborts the browse, and the values are read again
				// afterwards without being re-checked.
				if (String.IsNullOrEmpty(DataSourceManager.UserSettings.DashlaneUsername)
				    || String.IsNullOrEmpty(DataSourceManager.UserSettings.DashlanePassword)
				    || String.IsNullOrEmpty(DataSourceManager.UserSettings.DashlaneUki))
				{
					if (!Kernel.UIService.ShowDashlaneMyAccountSettings())
					{
						return;
					}
				}

				username = DataSourceManager.UserSettings.DashlaneUsername;
				encPassword = DataSourceManager.UserSettings.DashlanePassword;
				deviceId = DataSourceManager.UserSettings.DashlaneUki;
			}
			else
			{
				username = this.ConnectionModel.Credentials.DashlaneUsername;
				encPassword = this.ConnectionModel.Credentials.DashlanePassword;
				deviceId = this.ConnectionModel.Credentials.DashlaneUKI;
			}

			try
			{
				// With no stored device ID, one is derived from the username and password; it is
				// saved to the entry only after an account is picked.
				if (string.IsNullOrEmpty(deviceId))
				{
					deviceId = DashlaneHelper.GetDeviceID(username, encPassword);
				}
				
				var vault = Vault.Open(username, encPassword, new DashlaneUI(), new DashlaneSecureStorage());
				var account = DashlaneHelper.BrowseVault(vault);

				// A null result from BrowseVault leaves every credential field unchanged.
				if (account == null)
				{
					return;
				}

				this.ConnectionModel.Credentials.DashlaneAccountID = account.Id;
				this.ConnectionModel.Credentials.DashlaneAccountName = account.Name;
				// In user-settings mode this copies the user-level device ID onto the entry, but
				// OnBeforeOKClick blanks it again before saving.
				this.ConnectionModel.Credentials.DashlaneUKI = deviceId;
			}
			catch (Exception ex)
			{
				// Any failure in deriving the ID, opening the vault or browsing shows one generic
				// warning and logs only the exception message.
				Kernel.UIService.ShowWarningMessage(MsgResources.AnUnknownErrorOccuredPleaseCheckTheApplicationLogsForMoreInformation);
				LogManager.LogError(ex.Message);
			}
		}

		[Action("GenerateDeviceID_Click:")]
		private void GenerateDeviceIDClick(NSObject sender)
		{
			// This reads the entry's own fields even when the user-level settings flag is set.
			string username = this.ConnectionModel.Credentials.DashlaneUsername;
			string encPassword = this.ConnectionModel.Credentials.DashlanePassword;

			this.ConnectionModel.Credentials.DashlaneUKI = DashlaneHelper.GetDeviceID(username, encPassword);
		}
		
		#endregion
		
		#region Properties

		public new DashlaneCredentialSettingsView View => (DashlaneCredentialSettingsView) base.View;
		
		#endregion

		// ------------------------------------------------------------
		

		// ------------------------------------------------------------
		
		#region Methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.pvPassword.ShowOptionButton = true;
			this.pvPassword.ShowToggleButton = true;
			// ContinuouslyUpdatesValue pushes each keystroke into dashlanePassword, instead of
			// waiting until the field ends editing.
			this.pvPassword.TextField.Bind("Value", this.ConnectionModel.Credentials, "dashlanePassword", new NSObjectExtensions.BindingOptions {ContinuouslyUpdatesValue = true});
			this.pvPassword.Bind("Editable", this, "isEditable", null);
			this.pvPassword.Bind("Enabled", this, "isEditable", null); 
			// Hidden is bound to the negated value of dashlaneUseMyAccountSettings.
			this.pvPassword.Bind("Hidden", this.ConnectionModel.Credentials, "dashlaneUseMyAccountSettings", new NSObjectExtensions.BindingOptions {ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName});
			this.pvPassword.Bind(Constants.InheritedOptionsBindingName, ConnectionModel, "security", null);

			this.pvUKI.ShowOptionButton = true;
			this.pvUKI.ShowToggleButton = true;
			// Gets the same binding set as the password field, tied to dashlaneUKI instead.
			this.pvUKI.TextField.Bind("Value", this.ConnectionModel.Credentials, "dashlaneUKI", new NSObjectExtensions.BindingOptions {ContinuouslyUpdatesValue = true});
			this.pvUKI.Bind("Editable", this, "isEditable", null);
			this.pvUKI.Bind("Enabled", this, "isEditable", null); 
			this.pvUKI.Bind("Hidden", this.ConnectionModel.Credentials, "dashlaneUseMyAccountSettings", new NSObjectExtensions.BindingOptions {ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName});
			this.pvUKI.Bind(Constants.InheritedOptionsBindingName, ConnectionModel, "security", null);
			
		}

		public override bool OnBeforeOKClick()
		{
			// The base validation runs first; its failure ends the check before any Dashlane rule
			// applies.
			if(!base.OnBeforeOKClick()) return false;

			// These rules and cleanups run only when the entry's credential type is Dashlane.
			if (this.ConnectionModel.Connection.Credentials.CredentialType == CredentialResolverConnectionType.Dashlane)
			{
				if (!this.ConnectionModel.Credentials.DashlaneUseMyAccountSettings)
				{
					// Quick edit mode skips both required-field checks, so a quick edit can save
					// with an empty username or entry name.
					if (this.ConnectionEditMode != ConnectionEditMode.Quick)
					{
						if (String.IsNullOrEmpty(ConnectionModel.Credentials.DashlaneUsername))
						{
							Kernel.UIService.ShowValidationMessage(MsgResources.RequiredDashlaneUsername);
							return false;
						}
					}
				}

				if (this.ConnectionEditMode != ConnectionEditMode.Quick)
				{
					// With always-prompt on, no entry name is required because the account is
					// chosen at use time.
					if (!ConnectionModel.Credentials.DashlaneAlwaysPromptWithList)
					{
						if (String.IsNullOrEmpty(ConnectionModel.Credentials.DashlaneAccountName))
						{
							Kernel.UIService.ShowValidationMessage(MsgResources.RequiredDashlaneEntryName);
							return false;
						}
					}
				}

				// A stored account name and ID would be stale under always-prompt, so they are
				// blanked; this path goes through ConnectionModel.Connection.Credentials rather
				// than ConnectionModel.Credentials.
				if (this.ConnectionModel.Connection.Credentials.DashlaneAlwaysPromptWithList)
				{
					this.ConnectionModel.Connection.Credentials.DashlaneAccountName = String.Empty;
					this.ConnectionModel.Connection.Credentials.DashlaneAccountID = String.Empty;
				}

				// In user-settings mode the entry keeps no username, password or device ID of its
				// own.
				if (this.ConnectionModel.Credentials.DashlaneUseMyAccountSettings)
				{
					this.ConnectionModel.Credentials.DashlaneUsername = String.Empty;
					this.ConnectionModel.Credentials.DashlanePassword = String.Empty;
					this.ConnectionModel.Credentials.DashlaneUKI = String.Empty;
				}
			}
			
			return true;
		}
		
		#endregion
	}
}
