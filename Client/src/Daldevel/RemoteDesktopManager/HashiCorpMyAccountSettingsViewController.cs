/*
 * Edits the current user's HashiCorp Vault credentials inside the account settings dialog that the
 * base controller drives. Each value sits in a private field behind an exported property that
 * raises KVO change notifications, so the AppKit bindings made in AddAccountSpecificRowsToBox keep
 * the text fields, checkbox and popup in step with those fields. LoadSettings fills the properties
 * from the stored user settings and then observes the authentication mode key, so each later popup
 * change runs ChangeTabs to show that method's rows and resize the view. OnBeforeOKClick runs the
 * base checks and then CanSaveFromControls, and SaveSettings writes back only the values of the
 * active method.
 */
using Foundation;
using System;

using AppKit;
using CoreGraphics;
using ObjCRuntime;
using Client;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Stores the user's own HashiCorp Vault sign-in. The Token method shows only the token row.
    /// The user name and password methods show the user name, password, keep-in-memory and mount
    /// path rows.
    /// </summary>
    public class HashiCorpMyAccountSettingsViewController : BaseMyAccountSettingsViewController
    {
        #region Members
        /// <summary>
        /// Bound as the popup's content, and its text key supplies the popup titles, through the
        /// bindings in AddAccountSpecificRowsToBox.
        /// </summary>
        private NSArray availableHashiCorpVaultAuthenticationMethods;
        /// <summary>
        /// When true, the password view is disabled through a negated binding and
        /// CanSaveFromControls accepts an empty password.
        /// </summary>
        private bool keepInMemory;
        private string mountPath;
        /// <summary>
        /// The row fields stay null until AddAccountSpecificRowsToBox creates the rows; ChangeTabs
        /// dereferences all five of them.
        /// </summary>
        private UIGrid.UIRow mountPathRow;
        private string password;
        private UIGrid.UIRow passwordRow;
        private UIGrid.UIRow rowKeepInMemory;
        /// <summary>
        /// Holds the enum's default value until LoadSettings or the popup sets it; ChangeTabs,
        /// IsCredentialsVisible and SaveSettings all branch on it.
        /// </summary>
        private HashiCorpVaultAuthenticationMethod selectedAuthMethod;
        private string token;
        private UIGrid.UIRow tokenRow;
        private string username;
        private UIGrid.UIRow usernameRow;

        #endregion

        #region Properties

        protected override MyAccountSettingsType MyAccountSettingsType => MyAccountSettingsType.HashiCorpVault;

        /// <summary>
        /// The Export name is the key used by the bindings, and it must match the strings passed to
        /// WillChangeValue and DidChangeValue in the setter.
        /// </summary>
        [Export("keepInMemory")]
        private bool KeepInMemory
        {
            get => this.keepInMemory;
            set
            {
                // The Will/Did pair is what lets a value set in code, as LoadSettings does, reach
                // the bound checkbox and the password view's enabled state.
                this.WillChangeValue("keepInMemory");

                this.keepInMemory = value;

                this.DidChangeValue("keepInMemory");
            }
        }

        [Export("mountPath")]
        private string MountPath
        {
            get => this.mountPath;
            set
            {
                this.WillChangeValue("mountPath");

                this.mountPath = value;

                this.DidChangeValue("mountPath");
            }
        }

        [Export("password")]
        private string Password
        {
            get => this.password;
            set
            {
                this.WillChangeValue("password");

                this.password = value;

                this.DidChangeValue("password");
            }
        }

        /// <summary>
        /// Write-only: it is bound as the popup's selectedObject and observed through KVO to switch
        /// the visible rows. Null or undefined values fall back to Token.
        /// </summary>
        [Export("selectedHashiCorpVaultAuthenticationMode")]
		private Client.Scaffolds.EnumValueModel SelectedHashiCorpVaultAuthenticationMode
		{
			set
			{
				this.WillChangeValue("selectedHashiCorpVaultAuthenticationMode");
				// A value that matches no member of the enum is not cast; it takes the else branch
				// and becomes Token.
				if ((value != null) && Enum.IsDefined(typeof(HashiCorpVaultAuthenticationMethod), value.Value))
				{
					this.selectedAuthMethod = (HashiCorpVaultAuthenticationMethod)value.Value;
				}
				else
				{
					this.selectedAuthMethod = HashiCorpVaultAuthenticationMethod.Token;
				}
				// The observer registered in LoadSettings reacts to this notification by calling
				// ChangeTabs.
				this.DidChangeValue("selectedHashiCorpVaultAuthenticationMode");
			}
		}

		[Export("token")]
        private string Token
        {
            get => this.token;
            set
            {
                this.WillChangeValue("token");

                this.token = value;

                this.DidChangeValue("token");
            }
        }

        [Export("username")]
        private string Username
        {
            get => this.username;
            set
            {
                this.WillChangeValue("username");

                this.username = value;

                this.DidChangeValue("username");
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The handle constructor wraps an existing native object, the coder one is used when
        /// loading from an archive, and the engine one is for creation in code.
        /// </summary>
        public HashiCorpMyAccountSettingsViewController(NativeHandle handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public HashiCorpMyAccountSettingsViewController(NSCoder coder)
            : base(coder)
        {
        }

        public HashiCorpMyAccountSettingsViewController(ConnectionEngine engine)
            : base(engine)
        {
        }

        #endregion

        #region DialogController Methods

        /// <summary>
        /// Returning false keeps the dialog open; the base checks run first, so their errors are
        /// shown before any credential error.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            if (!this.CanSaveFromControls())
                return false;

            return true;
        }

        #endregion

        #region Private Methods

        private bool CanSaveFromControls()
        {
            // Validation is skipped when the credential rows are hidden, or when all credential
            // inputs are empty and keep-in-memory is off. This lets the user save an empty
            // sign-in.
            if (!this.IsCredentialsVisible() || string.IsNullOrEmpty(this.Username) && string.IsNullOrEmpty(this.Password) && !this.KeepInMemory)
            {
                return true;
            }

            // For example, an empty user name with password "x" shows the user name error and
            // blocks saving.
            if (string.IsNullOrEmpty(this.Username))
            {
                UIManager.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }

            // When the password is kept in memory, the password field is disabled, so an empty
            // password is accepted.
            if (string.IsNullOrEmpty(this.Password) && !this.KeepInMemory)
            {
                UIManager.ShowErrorMessage(MsgResources.ThePasswordIsRequired);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Every row field must already be set, which AddAccountSpecificRowsToBox ensures by
        /// calling this last. Methods not listed leave the rows as they are but still resize the
        /// view.
        /// </summary>
        private void ChangeTabs()
        {
	        // The Token branch and the credential branch each set all five rows, so no row stays
	        // visible from the method shown before.
	        switch (this.selectedAuthMethod)
	        {
		        case HashiCorpVaultAuthenticationMethod.Token:
			        this.tokenRow.Visible = true;
			        this.usernameRow.Visible = false;
			        this.passwordRow.Visible = false;
			        this.rowKeepInMemory.Visible = false;
					this.mountPathRow.Visible = false;
					break;
				case HashiCorpVaultAuthenticationMethod.UserPassword:
				case HashiCorpVaultAuthenticationMethod.Ldap:
				case HashiCorpVaultAuthenticationMethod.OktaUserPassword:
					this.tokenRow.Visible = false;
					this.usernameRow.Visible = true;
					this.passwordRow.Visible = true;
					this.rowKeepInMemory.Visible = true;
					this.mountPathRow.Visible = true;
					break;
			}

	        // Runs after the visibility changes so the view height fits the rows now shown.
	        this.SetMinimumViewHeight();
        }

        /// <summary>
        /// Must list the same methods as the user name and password branch of ChangeTabs, or
        /// validation would not match what is shown on screen.
        /// </summary>
        private bool IsCredentialsVisible()
        {
	        switch (this.selectedAuthMethod)
	        {
				case HashiCorpVaultAuthenticationMethod.UserPassword:
				case HashiCorpVaultAuthenticationMethod.Ldap:
				case HashiCorpVaultAuthenticationMethod.OktaUserPassword:
					return true;
	        }
	        

	        // Token, and any method not listed above, returns false, so CanSaveFromControls
	        // accepts any input for them.
	        return false;
        }

		#endregion

		#region Overrides

		protected override void AddAccountSpecificRowsToBox(UIBox box)
        {
            // ContinuouslyUpdatesValue pushes each keystroke into the property, so the typed text
            // is current when OK is clicked while the field still has focus.
            var baseOptions = new BindingOptions()
            {
                ContinuouslyUpdatesValue = true
            };

            var negateOptions = new BindingOptions()
            {
                ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName
            };

            //Combobox HasHicorp authentication Modes
            var authenticationModesCell = new UIPopUpButtonCell(300);
            // The selectedObject binding writes through the write-only
            // SelectedHashiCorpVaultAuthenticationMode setter.
            authenticationModesCell.NativeButton.Bind("content", this, "availableHashiCorpVaultAuthenticationMethods");
            authenticationModesCell.NativeButton.Bind("contentValues", this, "availableHashiCorpVaultAuthenticationMethods.text");
            authenticationModesCell.NativeButton.Bind("selectedObject", this, "selectedHashiCorpVaultAuthenticationMode");

            // The 150-wide spacer matches the 150-wide labels of the other rows, so the popup
            // lines up with their input cells.
            box.CreateStandardRow(
                new UISpaceCell(150),
                authenticationModesCell
            );

            //Username
            var cellUsername = new UITextFieldCell(300);
            cellUsername.NativeTextField.Bind("value", this, "username", baseOptions);
            // The row is kept in a field so that ChangeTabs can show or hide it.
            this.usernameRow = box.CreateStandardRow(
                new UILabelCell(UIResources.lblUserName, 150, true),
                cellUsername
                );
           
            //Password
            var cellPassword = new UIPasswordViewCell(this.Engine, 300);
            cellPassword.NativePasswordView.TextField.Bind("value", this, "password", baseOptions);
            // The negate transformer disables password entry while keepInMemory is on.
            cellPassword.NativePasswordView.Bind("enabled", this, "keepInMemory", new BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
            cellPassword.NativePasswordView.ShowToggleButton = true;
            cellPassword.NativePasswordView.ShowOptionButton = false;
            this.passwordRow = box.CreateStandardRow(
                new UILabelCell(UIResources.lblPassword, 150, true),
                cellPassword
                );

            //KeepInMemory
            var cellKeepInMemory = new UICheckBoxCell(UIResources.lblKeepInMemory, 200);
            // Toggling the checkbox sets KeepInMemory, whose notifications drive the negated
            // enabled binding on the password view.
            cellKeepInMemory.NativeButton.Bind("value", this, "keepInMemory");
            this.rowKeepInMemory = box.CreateCheckboxRow(
                new UISpaceCell(150),
                cellKeepInMemory
                );

           //Token
            var cellToken = new UIPasswordViewCell(this.Engine,300);
            // The token uses the password view, which can hide its text; ShowToggleButton adds the
            // show or hide control.
            cellToken.NativePasswordView.TextField.Bind("value", this, "token", baseOptions);
            cellToken.NativePasswordView.ShowToggleButton = true;
            cellToken.NativePasswordView.ShowOptionButton = false;
            this.tokenRow = box.CreateStandardRow(
                new UILabelCell(UIResources.lblToken, 150, true),
                cellToken
                );

            //MountPath
            var cellMountPath = new UITextFieldCell(300) { RightPadding = 1 }; // space between the right side of the cell and the next one
            cellMountPath.NativeTextField.Bind("value", this, "mountPath", baseOptions);
            this.mountPathRow = box.CreateStandardRow(
                new UILabelCell(UIResources.lblMountPath, 150, true),
                cellMountPath
                );

            //Switch UI depending on selected Mode
            this.ChangeTabs();
        }

        /// <summary>
        /// Goes through the setters so the bound fields show the blank values; KeepInMemory and the
        /// selected method stay as they are.
        /// </summary>
        protected override void ClearFields()
        {
            this.Username = string.Empty;
            this.Password = string.Empty;
            this.Token = string.Empty;
            this.MountPath = string.Empty;
        }

        /// <summary>
        /// Resets the stored values to the Token method with empty strings and keep-in-memory off.
        /// </summary>
        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.HashiCorpVaultAuthenticationMethod = HashiCorpVaultAuthenticationMethod.Token;
            userSettings.HashiCorpVaultUsername = string.Empty;
            userSettings.HashiCorpVaultPassword = string.Empty;
            userSettings.HashiCorpVaultToken = string.Empty;
            userSettings.HashiCorpVaultMountPoint = string.Empty;
            userSettings.HashiCorpVaultKeepPasswordInMemory = false;
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            this.Username = userSettings.HashiCorpVaultUsername;
            this.Password = userSettings.HashiCorpVaultPassword;
            this.Token = userSettings.HashiCorpVaultToken;
            this.MountPath = userSettings.HashiCorpVaultMountPoint;
            this.KeepInMemory = userSettings.HashiCorpVaultKeepPasswordInMemory;
            // Assigned to the field directly, without going through the KVO setter. Observation
            // starts afterwards, so loading does not trigger ChangeTabs.
            this.selectedAuthMethod = userSettings.HashiCorpVaultAuthenticationMethod;

            // From here on, each new value of the mode key runs ChangeTabs.
            ObservingHandler.StartObserving(this, "selectedHashiCorpVaultAuthenticationMode", NSKeyValueObservingOptions.New, ChangeTabs);
        }

        /// <summary>
        /// The save location is read from DataSourceManager.UserSettings and not from a settings
        /// object passed in.
        /// </summary>
        protected override MyAccountSettingsSaveLocation LoadSettingsGeneral()
        {
            return DataSourceManager.UserSettings.HashiCorpVaultSaveLocation;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            // Only the credentials of the active method are stored, and the others are blanked.
            // KeepPasswordInMemory is stored with the user name and password credentials.
            bool hasToken = this.selectedAuthMethod == HashiCorpVaultAuthenticationMethod.Token;

            userSettings.HashiCorpVaultAuthenticationMethod = this.selectedAuthMethod;
            // For example, with Ldap selected, user name "a" and token "t", the user name is saved
            // and the stored token is empty.
            userSettings.HashiCorpVaultUsername = hasToken ? string.Empty : this.Username;
            userSettings.HashiCorpVaultPassword = hasToken ? string.Empty : this.Password;
            userSettings.HashiCorpVaultMountPoint = hasToken ? string.Empty : this.MountPath;
            userSettings.HashiCorpVaultToken = hasToken ? this.Token : string.Empty;
            // Stays false for Token even if the checkbox was left on while a credential method was
            // shown.
            userSettings.HashiCorpVaultKeepPasswordInMemory = !hasToken && this.KeepInMemory;
        }

        protected override void SaveSettingsGeneral()
        {
            // Writes the saveLocation field from the base controller back to
            // DataSourceManager.UserSettings, the same place LoadSettingsGeneral reads from.
            DataSourceManager.UserSettings.HashiCorpVaultSaveLocation = this.saveLocation;
        }

        #endregion
    }
}
