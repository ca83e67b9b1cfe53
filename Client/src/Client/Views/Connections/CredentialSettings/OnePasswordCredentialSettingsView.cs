/*
 * Edits the 1Password credential settings of a connection in a GTK builder form. A mode selector
 * decides what is shown: only Web mode has editable fields, and the local and integrated CLI modes
 * show a not-supported label. The constructor wraps the secret entries, LoadSettings copies the
 * connection's stored values into the widgets, and SetControlStates then shows, hides and enables
 * widgets from the mode, login method, host mode and check boxes. OnBrowseVaults signs in with the
 * form's credentials or the user's account settings and lets the user pick an entry, filling the
 * title, account id and vault id. SaveInConnection validates the form, writes the values back, and
 * returns false when a check fails.
 */
using Avalonia.Controls;
using Client.Utils;
using Client.Views.Connections.CredentialSettings;
using Client.Views.Controls;
using Core;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using PasswordManagerAccess.OnePassword;
using System;

namespace Client.Views.Connections.CredentialSettings
{
	/// <summary>
	/// Bound through EditorForTypeDescriptor to
	/// OnePasswordCredentialResolverConnectionTypeDescriptor. From BaseConnectionSettingsView it
	/// uses Engine, Connection, Builder, IsViewMode and IsTemplateOrDefaultSettingsMode.
	/// </summary>
	[EditorForTypeDescriptor(typeof(OnePasswordCredentialResolverConnectionTypeDescriptor))]
	public class OnePasswordCredentialSettingsView : BaseConnectionSettingsView
	{
		/// <summary>
		/// Index of the list store column that holds each combo row's enum value. All three Current
		/// getters read this column and cast it back to their enum type.
		/// </summary>
		private const int COMBOBOX_COLUMN_VALUE = 1;
		/// <summary>
		/// Id of the chosen account entry, loaded from the connection and replaced by
		/// OnBrowseVaults. If it is empty, saving fails unless the prompt-with-list box is ticked.
		/// </summary>
		private string WebAccountId { get; set; }

		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Label lblFeatureNotSupported;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.ComboBox cbMode;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.ListStore storeMode;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Frame frameWeb;

		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Grid grid;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Label lblRegion;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Label lblUrl;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Label lblUserName;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Label lblWebPassword;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Label lblSecretKey;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Label lblWebTitle;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Label lblWebUuid;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.ComboBox cbHostMode;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.ComboBox cbRegion;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.ComboBox cbLoginMethod;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.ListStore storeHostMode;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.ListStore storeRegion;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Entry txtUrl;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Entry txtWebUsername;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Entry txtWebTitle;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Entry txtDomainSearchField;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.CheckButton chkUseMyAccountSettings;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.CheckButton chkAlwaysAskWebPassword;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.CheckButton chkWebAlwaysPromptWithList;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Button butWebPasswordVisibility;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Button butWebTitle;
		/// <summary>
		/// These entries are built in the constructor rather than bound by the builder attribute,
		/// because each wraps a raw builder object together with its own visibility button.
		/// </summary>
		private readonly Client.Views.Controls.PasswordEntry txtWebPassword;
		private readonly Client.Views.Controls.PasswordEntry txtWebSecretKey;
		private readonly Client.Views.Controls.PasswordEntry txtServiceAccountToken;

		[Gtk.Builder.ObjectAttribute] private readonly Gtk.SizeGroup sgWebServiceAccount;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.SizeGroup sgWebDefault;
		
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Frame frameIntegrated;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Entry txtOnePasswordDatabase;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Entry txtTitleIntegrated;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Button butTitleIntegrated;

		/// <summary>
		/// Vault of the chosen entry, set by LoadSettings and OnBrowseVaults. It is saved only
		/// while the prompt-with-list box is off.
		/// </summary>
		private string selectedVaultID = String.Empty;
		/// <summary>
		/// UUID handed to the sign-in, generated on demand when it is blank. Because it is kept
		/// here, a browse followed by a save stores the same value the sign-in used.
		/// </summary>
		private string onePasswordWebUUID = String.Empty;
		
		/// <summary>
		/// Used by SetControlStates to pick which login-method rows are visible; SaveInConnection
		/// and OnBrowseVaults read the combo directly.
		/// </summary>
		private OnePasswordLoginMethod CurrentLoginMethod =>
			cbLoginMethod.GetSelectedValue<OnePasswordLoginMethod>();
		
		private OnePasswordModeType CurrentMode
		{
			get
			{
				// With no active row the mode falls back to LocalCLI, so SetControlStates shows
				// the not-supported label and SaveInConnection takes the LocalCLI branch.
				if (cbMode.GetActiveIter(out var iter))
				{
					return (OnePasswordModeType) storeMode.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}
				else
				{
					return OnePasswordModeType.LocalCLI;
				}
			}
		}

		private OnePasswordWebHostMode CurrentHostMode
		{
			get
			{
				if (cbHostMode.GetActiveIter(out var iter))
				{
					return (OnePasswordWebHostMode) storeHostMode.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}
				else
				{
					// Cloud is the fallback host, so without a selection the region row is shown
					// and saving stores the region rather than the URL.
					return OnePasswordWebHostMode.Cloud;
				}
			}
		}

		private OnePasswordWebEndpoint CurrentRegion
		{
			get
			{
				if (cbRegion.GetActiveIter(out var iter))
				{
					return (OnePasswordWebEndpoint) storeRegion.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}
				else
				{
					// Without an active region row the enum's default value is returned, the same
					// value saved for EntireURL hosts.
					return default(OnePasswordWebEndpoint);
				}
			}
		}

		/// <summary>
		/// Returns true without touching a connection whose credential type is not 1Password, so
		/// that case never blocks the save. Otherwise the mode is stored first, and each mode then
		/// clears or fills its own fields.
		/// </summary>
		public override bool SaveInConnection(Connection connectionToSave)
		{
			if (connectionToSave.Credentials.CredentialType != CredentialResolverConnectionType.OnePassword)
			{
                return true;
			}

			var mode = CurrentMode;
            connectionToSave.Credentials.OnePasswordMode = mode;

            switch (mode)
            {
                case OnePasswordModeType.LocalCLI:
                {
                    // LocalCLI keeps none of the database, password, name or UUID values, so
                    // switching a Web connection to it drops that stored data.
                    connectionToSave.Credentials.OnePasswordDatabase = String.Empty;
                    connectionToSave.Credentials.OnePasswordDatabasePassword = String.Empty;
                    connectionToSave.Credentials.OnePasswordName = String.Empty;
                    connectionToSave.Credentials.OnePasswordUuid = String.Empty;
                    break;
                }
                case OnePasswordModeType.IntegratedCLI:
                {
	                // IntegratedCLI only resets LastPassName, the web filler port and the browser
	                // application to fixed values. The 1Password fields are left as they were.
	                connectionToSave.Credentials.LastPassName = String.Empty;
	                connectionToSave.Credentials.WebFillerPort = 9999;
	                connectionToSave.Credentials.WebBrowserApplication = 0;

	                break;
                }
                case OnePasswordModeType.Web:
                {
                    OnePasswordWebHostMode hostMode = CurrentHostMode;
                    // A custom URL is checked for validity before anything else, and a failed
                    // check ends the save. The separate empty-URL check further down runs only
                    // after the credential checks.
                    if (hostMode == OnePasswordWebHostMode.EntireURL && !ValidationHelper.IsValidWebUrlWithMessage(txtUrl.Text))
                    {
                        return false;
                    }

                    OnePasswordLoginMethod loginMethod = cbLoginMethod.GetSelectedValue<OnePasswordLoginMethod>();
                    connectionToSave.Credentials.OnePasswordLoginMethod = loginMethod;
                    // Username/password/secret-key sign-in needs each value unless the user's
                    // account settings supply them. The password may also be empty when it is
                    // asked for at each use. Example: username and secret key filled, password
                    // empty, always-ask ticked, account settings off; all three checks pass.
                    if (loginMethod == OnePasswordLoginMethod.UsernamePasswordSecretKey)
                    {
                        if (String.IsNullOrEmpty(txtWebUsername.Text) && !chkUseMyAccountSettings.Active)
                        {
                            UIManager.ShowValidationErrorMessage(MsgResources.TheUserNameIsRequired, txtWebUsername);
                            return false;
                        }

                        if (String.IsNullOrEmpty(txtWebPassword.Password) && !chkAlwaysAskWebPassword.Active && !chkUseMyAccountSettings.Active)
                        {
                            UIManager.ShowValidationErrorMessage(MsgResources.ThePasswordIsRequired, txtWebPassword);
                            return false;
                        }

                        if (String.IsNullOrEmpty(txtWebSecretKey.Password) && !chkUseMyAccountSettings.Active)
                        {
                            UIManager.ShowValidationErrorMessage(MsgResources.TheSecretKeyIsRequired, txtWebSecretKey);
                            return false;
                        }
                    }
                    else
                    {
                        // Service-account sign-in needs only the token, and it is saved here. On
                        // the username path any stored token is left unchanged.
                        if (String.IsNullOrEmpty(txtServiceAccountToken.Password) && !chkUseMyAccountSettings.Active)
                        {
                            UIManager.ShowValidationErrorMessage(MsgResources.TheTokenIsRequired, txtServiceAccountToken);
                            return false;
                        }

                        connectionToSave.Credentials.OnePasswordServiceAccountToken = txtServiceAccountToken.Password;
                    }

                    // An entry must come from OnBrowseVaults or from the connection, unless the
                    // entry is picked from a list each time.
                    if (String.IsNullOrEmpty(WebAccountId) && !chkWebAlwaysPromptWithList.Active)
                    {
                        UIManager.ShowErrorMessage(MsgResources.RequiredOnePasswordEntryName);
                        return false;
                    }

                    connectionToSave.Credentials.OnePasswordWebHostMode = hostMode;
                    switch (hostMode)
                    {
                        case OnePasswordWebHostMode.Cloud:
                            connectionToSave.Credentials.OnePasswordWebEndpoint = CurrentRegion;
                            connectionToSave.Credentials.OnePasswordWebUrl = String.Empty;
                            break;
                        case OnePasswordWebHostMode.EntireURL:
                            // In template or default-settings mode an empty URL is accepted and
                            // saved as empty.
                            if (!IsTemplateOrDefaultSettingsMode && String.IsNullOrEmpty(txtUrl.Text))
                            {
                                UIManager.ShowErrorMessage(MsgResources.TheUrlIsRequired);
                                return false;
                            }

                            connectionToSave.Credentials.OnePasswordWebEndpoint = default(OnePasswordWebEndpoint); // no need to specify the endpoint
                            connectionToSave.Credentials.OnePasswordWebUrl = txtUrl.Text;
                            break;
                    }

                    // When account settings are used, the per-connection username, secret key and
                    // password are stored empty instead of being kept alongside the flag.
                    if (chkUseMyAccountSettings.Active)
                    {
                        connectionToSave.Credentials.OnePasswordUsername = String.Empty;
                        connectionToSave.Credentials.OnePasswordSecretKey = String.Empty;
                        connectionToSave.Credentials.OnePasswordDatabasePassword = String.Empty;
                    }
                    else
                    {
                        connectionToSave.Credentials.OnePasswordUsername = txtWebUsername.Text;
                        connectionToSave.Credentials.OnePasswordSecretKey = txtWebSecretKey.Password;
                        // The web password is kept in OnePasswordDatabasePassword, the same field
                        // LocalCLI clears. It is stored empty when it is asked for at each use.
                        connectionToSave.Credentials.OnePasswordDatabasePassword = chkAlwaysAskWebPassword.Active ? String.Empty : txtWebPassword.Password;
                    }

                    connectionToSave.Credentials.OnePasswordAlwaysPromptForPassword = chkAlwaysAskWebPassword.Active;
                    connectionToSave.Credentials.PromptForCredential = chkWebAlwaysPromptWithList.Active;
                    // With prompt-with-list ticked, the account name, account id and vault id are
                    // all saved empty so no fixed entry remains on the connection.
                    connectionToSave.Credentials.OnePasswordAccountName = (chkWebAlwaysPromptWithList.Active ? String.Empty : txtWebTitle.Text);
                    connectionToSave.Credentials.OnePasswordAccountId = (chkWebAlwaysPromptWithList.Active ? String.Empty : WebAccountId);
                    connectionToSave.Credentials.OnePasswordVaultID = (chkWebAlwaysPromptWithList.Active ? String.Empty : selectedVaultID);
                    // Reuses the UUID loaded from the connection or created by a browse; only a
                    // blank one is replaced with a new random UUID.
                    connectionToSave.Credentials.OnePasswordUuid = (String.IsNullOrWhiteSpace(onePasswordWebUUID)
                        ? PasswordManagerAccess.OnePassword.Client.GenerateRandomUuid()
                        : onePasswordWebUUID);
                    // The flag is saved only when the box is ticked, enabled (SetControlStates
                    // disables it in view mode) and not blocked by policy.
                    connectionToSave.Credentials.OnePasswordUseMyAccountSettings = chkUseMyAccountSettings.Active && chkUseMyAccountSettings.Sensitive && !PolicyManager.Policy.DisableMyAccountSettings;

                    // Like IntegratedCLI, Web resets LastPassName, the web filler port and the
                    // browser application to the same fixed values.
                    connectionToSave.Credentials.LastPassName = String.Empty;
                    connectionToSave.Credentials.WebFillerPort = 9999;
                    connectionToSave.Credentials.WebBrowserApplication = 0;
                    connectionToSave.Credentials.OnePasswordWebDomainField = txtDomainSearchField.Text;

                    break;
                }
            }

            return true;
		}

        /// <summary>
        /// The three secret entries must exist before LoadSettings writes into them.
        /// SetControlStates runs last because it reads the combos and check boxes that LoadSettings
        /// fills.
        /// </summary>
        public OnePasswordCredentialSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode, "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/CredentialSettings/OnePasswordCredentialSettingsView.cs")
        {
            txtWebPassword = new Client.Views.Controls.PasswordEntry(Builder.GetRawOwnedObject("txtWebPassword"), new Client.Views.Controls.PasswordVisibilityButton(Builder.GetRawOwnedObject("butWebPasswordVisibility")))
            {
                TouchConnection = Connection
            };

            txtWebSecretKey = new Client.Views.Controls.PasswordEntry(Builder.GetRawOwnedObject("txtWebSecretKey"), new Client.Views.Controls.PasswordVisibilityButton(Builder.GetRawOwnedObject("butKeyVisibility")))
            {
                TouchConnection = Connection
            };

            // Only the secret key gets this check: its visibility widget is shown for an
            // administrator or a private connection.
            txtWebSecretKey.ShowVisibilityWidget(Engine.Context.IsAdministrator || Connection.IsPrivate);

            txtServiceAccountToken = new Client.Views.Controls.PasswordEntry(Builder.GetRawOwnedObject("txtServiceAccountToken"), new Client.Views.Controls.PasswordVisibilityButton(Builder.GetRawOwnedObject("butTokenVisibility")));
            
            LoadSettings();
            SetControlStates();
        }

		/// <summary>
		/// Each PopulateLocalized call fills a combo with its enum's values, and the predicate
		/// matches the value stored on the connection.
		/// </summary>
		private void LoadSettings()
		{
			cbMode.PopulateLocalized<OnePasswordModeType>(value => value == Connection.Credentials.OnePasswordMode);
			cbHostMode.PopulateLocalized<OnePasswordWebHostMode>(value => value == Connection.Credentials.OnePasswordWebHostMode);
			cbRegion.PopulateLocalized<OnePasswordWebEndpoint>(value => value == Connection.Credentials.OnePasswordWebEndpoint);
			cbLoginMethod.PopulateLocalized<OnePasswordLoginMethod>(obj => obj == Connection.Credentials.OnePasswordLoginMethod);
			txtUrl.Text = Connection.Credentials.OnePasswordWebUrl;
			txtWebUsername.Text = Connection.Credentials.OnePasswordUsername;
			txtWebPassword.Password = Connection.Credentials.OnePasswordDatabasePassword;
			chkAlwaysAskWebPassword.Active = Connection.Credentials.OnePasswordAlwaysPromptForPassword;
			chkWebAlwaysPromptWithList.Active = Connection.Credentials.PromptForCredential;
			// The account-settings box starts ticked only if the connection asked for it and
			// policy allows it. When policy blocks it, SetControlStates also hides the box.
			chkUseMyAccountSettings.Active = Connection.Credentials.OnePasswordUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings;
			
			txtWebTitle.Text = Connection.Credentials.OnePasswordAccountName;
			WebAccountId = Connection.Credentials.OnePasswordAccountId;
			selectedVaultID = Connection.Credentials.OnePasswordVaultID;
			txtWebSecretKey.Password = Connection.Credentials.OnePasswordSecretKey;
			onePasswordWebUUID = Connection.Credentials.OnePasswordUuid;
			txtDomainSearchField.Text = Connection.Credentials.OnePasswordWebDomainField;
			txtServiceAccountToken.Password = Connection.Credentials.OnePasswordServiceAccountToken;
		}

		/// <summary>
		/// Refreshes widget states when the always-ask box changes, since that box enables or
		/// disables the password entry and its visibility button.
		/// </summary>
		private void OnAskPasswordToggle(object sender, EventArgs args)
		{
			SetControlStates();
		}

		private void OnBrowseDatabase(object sender, EventArgs args)
		{
        }

        private void OnBrowseKeyItem(object sender, EventArgs args)
        {
        }

		/// <summary>
		/// Collects an email, a password or token, and a secret key from one of two sources, then
		/// signs in and lets the user pick an entry. A cancel or failure returns with the form
		/// unchanged, except that a UUID may have been generated.
		/// </summary>
		private void OnBrowseVaults(object sender, EventArgs args)
		{
			string email;
            string password;
            string keyFile;
			OnePasswordLoginMethod loginMethod;

			// The user's account settings are used only when the box is ticked and policy allows
			// it; otherwise every value comes from this form.
			if (chkUseMyAccountSettings.Active && !PolicyManager.Policy.DisableMyAccountSettings)
			{
				DataSourceUserSettings userSettings = MyAccountSettingsManager.GetUserSettings(Engine, DataSourceManager.UserSettings.OnePasswordSaveLocation);

				if (userSettings.OnePasswordLoginMethod == OnePasswordLoginMethod.UsernamePasswordSecretKey)
				{
					// If the stored account settings are incomplete, the account settings dialog
					// opens and cancelling it aborts the browse. A missing password is tolerated
					// when it is kept in memory.
					if (String.IsNullOrEmpty(userSettings.OnePasswordUsername) ||
					    (String.IsNullOrEmpty(userSettings.OnePasswordPassword) && !userSettings.OnePasswordKeepPasswordInMemory) ||
					    String.IsNullOrEmpty(userSettings.OnePasswordSecretKey))
					{
						if (!UIManager.ShowMyAccountSettings(MyAccountSettingsType.OnePassword, Engine))
						{
							return;
						}

						// Settings are read again after the dialog so that values just entered
						// there are used.
						userSettings = MyAccountSettingsManager.GetUserSettings(Engine, DataSourceManager.UserSettings.OnePasswordSaveLocation);
					}
				}

				loginMethod = userSettings.OnePasswordLoginMethod;
				email = userSettings.OnePasswordUsername;
				password = userSettings.OnePasswordPassword;
				keyFile = userSettings.OnePasswordSecretKey;

				// A password kept in memory replaces the stored one. If setting up the in-memory
				// fields returns false, the browse ends.
				if (userSettings.OnePasswordKeepPasswordInMemory)
				{
					if (!InMemoryFieldManager.SetupInMemoryFields(Engine, Connection))
					{
						return;
					}

					// The in-memory value is looked up by a fixed field key.
					password = InMemoryFieldManager.GetInMemoryFieldValue("CD1047AF-3306-4A9D-9FA3-04259F0AC6CE");
				}
			}
	        else
			{
				loginMethod = cbLoginMethod.GetSelectedValue<OnePasswordLoginMethod>();
                email = txtWebUsername.Text;

		        // An always-ask password is requested now through a login prompt rather than read
		        // from the form.
		        if (chkAlwaysAskWebPassword.Active)
				{
					password = UIManager.ShowLoginPassword(UIResources.gbOnePasswordPassword, ImageResources.GetSvgLargeImage(SvgNames.OnePassword, ImagePaletteType.AppsBlack));
				}
				else
				{
				    // For service-account sign-in the token travels in the password argument.
				    password = loginMethod == OnePasswordLoginMethod.UsernamePasswordSecretKey ? txtWebPassword.Password : txtServiceAccountToken.Password;
				}

				// The secret key from the form is passed as the key argument.
				keyFile = txtWebSecretKey.Password;
			}

			var region = CurrentRegion;
			var newUrl = txtUrl.Text;
			
			// Generating and storing the UUID here means a later save keeps the value used for
			// this sign-in instead of creating another.
			if (String.IsNullOrWhiteSpace(onePasswordWebUUID))
			{
				onePasswordWebUUID = PasswordManagerAccess.OnePassword.Client.GenerateRandomUuid();
			}

			var uuid = onePasswordWebUUID;
			
			Session result = null;
			// Cloud signs in against the chosen region and EntireURL against the URL text. An
			// empty URL stops before any sign-in, and any other host mode leaves result null.
			switch (CurrentHostMode)
			{
				case OnePasswordWebHostMode.Cloud:
					result = OnePasswordManager.Initialize(email, password, keyFile, uuid, region, loginMethod);
					break;
				case OnePasswordWebHostMode.EntireURL:
					if (String.IsNullOrEmpty(newUrl))
					{
						UIManager.ShowErrorMessage(MsgResources.TheUrlIsRequired);
						return;
					} 
					else {
						result = OnePasswordManager.Initialize(email, password, keyFile, uuid, newUrl, loginMethod);
					}
					break;
			}

			// A null session means no sign-in took place or it did not succeed. The error message
			// names the 1Password credential type.
			if (result == null)
			{
				UIManager.ShowErrorMessage(String.Format(MsgResources.UnableToRetrieveXCredentials, BusinessResources.CredentialResolverConnectionType_OnePassword));
				return;
			}

			// The picker receives the session and OnePasswordManager's vault list. Only a
			// confirmed choice overwrites the title, account id and vault id that SaveInConnection
			// later stores.
			var select = Kernel.UIService.ShowSelectOnePasswordWebEntry(OnePasswordManager.Vaults, result);
			
			if (!select.Canceled)
			{
				txtWebTitle.Text = select.Account.Name;
				WebAccountId = select.Account.Id;
				selectedVaultID = select.VaultID;
			}
		}

		/// <summary>
		/// Only Web mode shows the web frame. Both CLI modes show the not-supported label, and the
		/// integrated frame is hidden in all three cases.
		/// </summary>
		private void SetControlStates()
        {
            OnePasswordModeType selected = CurrentMode;

            switch (selected)
            {
            	case OnePasswordModeType.LocalCLI:
					lblFeatureNotSupported.Visible = true;
					frameIntegrated.Visible = false;
					frameWeb.Visible = false;
			        break;
		        
            	case OnePasswordModeType.IntegratedCLI:
					lblFeatureNotSupported.Visible = true;
					frameIntegrated.Visible = false;
					frameWeb.Visible = false;
			        break;
		            
                case OnePasswordModeType.Web:
					lblFeatureNotSupported.Visible = false;
					frameIntegrated.Visible = false;
					frameWeb.Visible = true;
					break;
            }

            // The login method and token are locked in view mode and whenever account settings
            // supply the credentials.
            cbLoginMethod.Sensitive = txtServiceAccountToken.Sensitive = !IsViewMode && !chkUseMyAccountSettings.Active;
            var loginMethod = CurrentLoginMethod;

            // Each size group holds the rows of one login method, so changing the method swaps
            // which rows are visible.
            sgWebDefault.Widgets.ForEach(widget => widget.Visible = loginMethod == OnePasswordLoginMethod.UsernamePasswordSecretKey);
            sgWebServiceAccount.Widgets.ForEach(widget => widget.Visible = loginMethod == OnePasswordLoginMethod.ServiceAccount);

            chkUseMyAccountSettings.Visible = !PolicyManager.Policy.DisableMyAccountSettings;
            chkUseMyAccountSettings.Sensitive = !IsViewMode;

            // The password entry is enabled only if all three hold: the view is editable,
            // always-ask is off and account settings are off.
            txtWebPassword.Sensitive = !IsViewMode && !chkAlwaysAskWebPassword.Active && !chkUseMyAccountSettings.Active;
            txtWebUsername.Sensitive = !IsViewMode && !chkUseMyAccountSettings.Active;
            chkAlwaysAskWebPassword.Sensitive = !IsViewMode && !chkUseMyAccountSettings.Active;
            txtWebSecretKey.Sensitive = !chkUseMyAccountSettings.Active;

            // Labels copy their entries' states, so these lines must follow the entry assignments
            // above.
            lblWebPassword.Sensitive = txtWebPassword.Sensitive;
            lblUserName.Sensitive = txtWebUsername.Sensitive;
            lblSecretKey.Sensitive = txtWebSecretKey.Sensitive;

            cbMode.Sensitive = !IsViewMode;
            frameIntegrated.Sensitive = !IsViewMode;
            frameWeb.Sensitive = !IsViewMode;

            // The password's visibility button is disabled while the password is asked for at each
            // use. The browse button is disabled while an entry is picked from a list each time,
            // and its label follows the button.
            butWebPasswordVisibility.Sensitive = !chkAlwaysAskWebPassword.Active;
            butWebTitle.Sensitive = !chkWebAlwaysPromptWithList.Active;
            lblWebTitle.Sensitive = butWebTitle.Sensitive;

			// The URL row is visible only for EntireURL and the region row only for Cloud.
			var hostMode = CurrentHostMode;
            
			lblUrl.Visible = hostMode == OnePasswordWebHostMode.EntireURL;
			txtUrl.Visible = hostMode == OnePasswordWebHostMode.EntireURL;
			lblRegion.Visible = hostMode == OnePasswordWebHostMode.Cloud;
			cbRegion.Visible = hostMode == OnePasswordWebHostMode.Cloud;
		}

		/// <summary>
		/// Event-handler overload that refreshes every widget state; the parameterless version
		/// holds the logic.
		/// </summary>
		private void SetControlStates(object sender, EventArgs args)
		{
			SetControlStates();
		}
	}
}
