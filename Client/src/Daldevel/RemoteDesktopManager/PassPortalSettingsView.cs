/*
 * Supplies the settings sheet where a connection entry picks a stored password from a portal
 * service. It validates and browses with the credentials held in `ConnectionModel.Credentials`.
 * `AwakeFromNib` binds the two password controls and fills `EntryDescription` from the current
 * selection. `butBrowseClick` checks the host settings and gathers a user name, password and
 * organization passphrase. It then opens the entry picker and copies the chosen entry's six fields
 * back into the credentials. `OnBeforeOKClick` runs `CheckValid` before the sheet may close, and
 * clears the saved selection when prompt-with-list mode is on.
 */
using System;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Data;
using AppKit;
using Client;
using Client.Forms.Options;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Plain view class for the credential settings nib; both constructors only forward to
    /// `BaseView`.
    /// </summary>
    [Register("PassPortalCredentialSettingsView")]
    public class PassPortalCredentialSettingsView : BaseView
    {
        #region Constructor
        public PassPortalCredentialSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PassPortalCredentialSettingsView(NSCoder coder) : base(coder)
        {
        }
        #endregion
    }

    [EditorForTypeDescriptor(typeof(PassPortalCredentialResolverConnectionTypeDescriptor))]
	[Register ("PassPortalCredentialSettingsViewController")]
	public partial class PassPortalCredentialSettingsViewController : BaseSettingsViewController
	{
        /// <summary>
        /// Backing field for `EntryDescription`; it stays null until `UpdateDescription` first
        /// runs.
        /// </summary>
        string _entryDescription;
        /// <summary>
        /// Exported under the key `entryDescription` so Cocoa bindings can observe it.
        /// </summary>
        [Export("entryDescription")]
        public string EntryDescription
        {
            get
            {
                return _entryDescription;
            }

            set
            {
                // The `WillChangeValue`/`DidChangeValue` pair raises the KVO notifications;
                // without them, bound controls would not refresh on assignment.
                WillChangeValue(nameof(EntryDescription));
                _entryDescription = value;
                DidChangeValue(nameof(EntryDescription));
            }
        }

        /// <summary>
        /// Hides the base `View` with a typed cast, which throws `InvalidCastException` if the
        /// loaded view is of another class.
        /// </summary>
        public PassPortalCredentialSettingsView View
        {
            get
            {
                return (PassPortalCredentialSettingsView)base.View;
            }
        }

        #region Constructor

        /// <summary>
        /// Used when the native side creates the controller around an existing handle.
        /// </summary>
        public PassPortalCredentialSettingsViewController (IntPtr handle) : base (handle)
		{
		}

        /// <summary>
        /// Used when the controller is unarchived from a nib.
        /// </summary>
        [Export("initWithCoder:")]
        public PassPortalCredentialSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Passes the class name as the nib name and the main bundle, together with the descriptor,
        /// to the base controller.
        /// </summary>
        public PassPortalCredentialSettingsViewController(IConnectionTypeDescriptor descriptor)
           : base(descriptor, nameof(PassPortalCredentialSettingsViewController), NSBundle.MainBundle)
        {
        }
        #endregion


        #region C# Call Method
        /// <summary>
        /// Builds the address handed to the entry picker from the host mode.
        /// </summary>
        string PassPortalEndpoint
        {
            get
            {
                // The `Server` case wraps `PassPortalEndPoint` in an https URL with a fixed path.
                // `Cloud` returns `PassPortalUrl` exactly as entered. Any other mode falls through
                // to an empty string.
                switch (ConnectionModel.Credentials.CredentialsConnection.PassPortalHostMode)
                {
                    case PassPortalHostMode.Server:        return String.Format("https://{0}/n7", ConnectionModel.Credentials.PassPortalEndPoint);
                    case PassPortalHostMode.Cloud:         return ConnectionModel.Credentials.PassPortalUrl;
                }

                return string.Empty;
            }
        }
        #endregion

        #region NSView
        /// <summary>
        /// Runs after the nib outlets are connected, so `pvPassword` and `pvOrganizationPassphrase`
        /// can be configured here.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // Hides the option button and shows the reveal toggle.
            this.pvPassword.ShowOptionButton = false;
            this.pvPassword.ShowToggleButton = true;

            // Binds the text to the `passwordTextField` key and the control's data context to
            // `credentialsPassword`.
            this.pvPassword.TextField.Bind(new NSString("value"), this, "passwordTextField", ObjectHelper.NSDictionaryEmpty);
            this.pvPassword.Bind(new NSString("dataContext"), this, "credentialsPassword", ObjectHelper.NSDictionaryEmpty);
            // Editable is bound through the negate transformer, so the field can be edited only
            // while `passwordTextField.idle` is false.
            this.pvPassword.TextField.Bind(new NSString(AppkitConstants.NSEditableBinding), this, "passwordTextField.idle", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));

            // Same setup as the password control, keyed on the organization passphrase.
            this.pvOrganizationPassphrase.ShowOptionButton = false;
            this.pvOrganizationPassphrase.ShowToggleButton = true;
            this.pvOrganizationPassphrase.TextField.Bind(new NSString("value"), this, "passwordOrganizationPassphraseTextField", ObjectHelper.NSDictionaryEmpty);
            this.pvOrganizationPassphrase.Bind(new NSString("dataContext"), this, "credentialsPassOrganizationPassphrase", ObjectHelper.NSDictionaryEmpty);
            // This editable binding is set on the password view itself rather than on its
            // `TextField`.
            this.pvOrganizationPassphrase.Bind(new NSString(AppkitConstants.NSEditableBinding), this, "passwordOrganizationPassphraseTextField.idle", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));

            // Fills the description label from whatever selection the credentials already hold
            // when the sheet opens.
            UpdateDescription();
        }
        #endregion

        #region IDialogOKClickOptional
        /// <summary>
        /// Returns false to keep the sheet open. The base check runs first; `CheckValid` runs only
        /// if it passes.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if (CheckValid())
            {
                // In prompt-with-list mode, every stored selection field is blanked, so no earlier
                // pick is saved next to that setting.
                if (ConnectionModel.Credentials.PassPortalPromptWithPasswordList)
                {
                    ConnectionModel.Credentials.PassPortalPasswordClientID = string.Empty;
                    ConnectionModel.Credentials.PassPortalPasswordClientName = string.Empty;
                    ConnectionModel.Credentials.PassPortalPasswordID = string.Empty;
                    ConnectionModel.Credentials.PassPortalPasswordDescription = string.Empty;
                    ConnectionModel.Credentials.PassPortalPasswordCredentialName = string.Empty;
                    ConnectionModel.Credentials.PassPortalPasswordUserName = string.Empty;
                }

                return true;
            }

            return false;
        }
        #endregion

        #region Function
        /// <summary>
        /// Validates the host settings first, then resolves the credentials, then the passphrase.
        /// Any failure or cancellation returns before the picker opens, and leaves the stored
        /// selection untouched.
        /// </summary>
        partial void butBrowseClick(NSObject sender)
        {
            switch (ConnectionModel.Credentials.CredentialsConnection.PassPortalHostMode)
            {
                case PassPortalHostMode.Server:
                    if (String.IsNullOrEmpty(ConnectionModel.Credentials.PassPortalEndPoint))
                    {
                        UIManager.ShowErrorMessage(MsgResources.TheEndpointIsRequired);
                        return;
                    }
                    break;
                case PassPortalHostMode.Cloud:
                    if (String.IsNullOrEmpty(ConnectionModel.Credentials.PassPortalUrl))
                    {
                        UIManager.ShowErrorMessage(MsgResources.TheUrlIsRequired);
                        return;
                    }
                    else if (!(ConnectionModel.Credentials.PassPortalUrl.ToLowerInvariant().StartsWith("https://") || ConnectionModel.Credentials.PassPortalUrl.ToLowerInvariant().StartsWith("http://")))
                    {
                        DialogResult result = UIManager.ShowYesNoQuestionMessage(MsgResources.TheUrlDoesntStartWithHttpOrHttpsDoYouWantToContinue, false);
                        if (result != DialogResult.Yes)
                        {
                            return;
                        }
                    }
                    break;
            }

            String userName;
            String password;
            // Account-wide credentials are used only when the entry asks for them and policy does
            // not disable them. Otherwise the entry's own user name and password are used.
            if (ConnectionModel.Credentials.PassPortalUseMyAccountSettings)
            {
                if (!PolicyManager.Policy.DisableMyAccountSettings)
                {
                    // If either stored account value is empty, the account settings sheet is shown
                    // first, and cancelling it aborts. The values are read again afterwards, so
                    // any edits made in the sheet are used.
                    if (String.IsNullOrEmpty(DataSourceManager.UserSettings.PassPortalUsername) || String.IsNullOrEmpty(DataSourceManager.UserSettings.PassPortalPassword))
                    {
                        using (var v = new PassPortalMyAccountSettingsViewController())
                        {
                            if (DialogHelper.RunSheetForController(v) == DialogResult.Cancel)
                            {
                                return;
                            }
                        }
                    }

                    userName = DataSourceManager.UserSettings.PassPortalUsername;
                    password = DataSourceManager.UserSettings.PassPortalPassword;
                }
                else
                {
                    userName = ConnectionModel.Credentials.PassPortalUsername;
                    password = ConnectionModel.Credentials.PassPortalPassword;
                }
            }
            else
            {
                userName = ConnectionModel.Credentials.PassPortalUsername;
                password = ConnectionModel.Credentials.PassPortalPassword;
            }

            string organizationPassphrase;
            // In prompt mode the user is asked for the passphrase. An empty or cancelled answer
            // stops the browse, and the stored passphrase is ignored.
            if (ConnectionModel.Credentials.PassPortalPromptForOrganizationPassphrase)
            {
                organizationPassphrase = Kernel.UIService.ShowPassPortalOrganizationPassphrase();

                if (String.IsNullOrEmpty(organizationPassphrase))
                {
                    return;
                }
            }
            else
            {
                organizationPassphrase = ConnectionModel.Credentials.PassPortalOrganizationPassphrase;
            }

            // The last argument is passed as null. The picker result is applied only when
            // `Canceled` is false.
            var result2 = Kernel.UIService.ShowSelectPassPortalEntry(this.PassPortalEndpoint, userName, password, organizationPassphrase, null);
            if (!result2.Canceled)
            {
                // Copies all six picker fields, including `CredentialName`, and then refreshes the
                // description so the label shows the new pick.
                ConnectionModel.Credentials.PassPortalPasswordClientID = result2.ClientID;
                ConnectionModel.Credentials.PassPortalPasswordClientName = result2.ClientName;
                ConnectionModel.Credentials.PassPortalPasswordID = result2.ID;
                ConnectionModel.Credentials.PassPortalPasswordDescription = result2.Description;
                ConnectionModel.Credentials.PassPortalPasswordUserName = result2.Username;
                ConnectionModel.Credentials.PassPortalPasswordCredentialName = result2.CredentialName;

                UpdateDescription();
            }
        }

        /// <summary>
        /// Checks run in a fixed order. The first failure shows its message and returns false, so
        /// the user sees one error at a time.
        /// </summary>
        private bool CheckValid()
        {
            // User name and password are required only when the entry does not use account-wide
            // settings.
            if (!ConnectionModel.Credentials.PassPortalUseMyAccountSettings)
            {
                if (String.IsNullOrEmpty(ConnectionModel.Credentials.PassPortalUsername))
                {
                    UIManager.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                    return false;
                }
            }

            if (!ConnectionModel.Credentials.PassPortalUseMyAccountSettings)
            {
                if (String.IsNullOrEmpty(ConnectionModel.Credentials.PassPortalPassword))
                {
                    UIManager.ShowErrorMessage(MsgResources.ThePasswordIsRequired);
                    return false;
                }
            }

            // An empty passphrase is accepted only when the passphrase will be prompted for at
            // connect time.
            if (String.IsNullOrEmpty(ConnectionModel.Credentials.PassPortalOrganizationPassphrase))
            {
                if (!ConnectionModel.Credentials.PassPortalPromptForOrganizationPassphrase)
                {
                    UIManager.ShowErrorMessage(MsgResources.TheOrganizationPassphraseIsRequired);
                    return false;
                }
            }

            // A missing selection is accepted only in prompt-with-list mode.
            if (IsNoPasswordSelected())
            {
                if (!ConnectionModel.Credentials.PassPortalPromptWithPasswordList)
                {
                    UIManager.ShowErrorMessage(MsgResources.APasswordMustBeSelected);
                    return false;
                }
            }

            // Repeats the host checks from `butBrowseClick`. A host mode other than Server or
            // Cloud passes without any check.
            switch (ConnectionModel.Credentials.CredentialsConnection.PassPortalHostMode)
            {
                case PassPortalHostMode.Server:
                    if (String.IsNullOrEmpty(ConnectionModel.Credentials.PassPortalEndPoint))
                    {
                        UIManager.ShowErrorMessage(MsgResources.TheEndpointIsRequired);
                        return false;
                    }
                    break;
                case PassPortalHostMode.Cloud:
                    if (String.IsNullOrEmpty(ConnectionModel.Credentials.PassPortalUrl))
                    {
                        UIManager.ShowErrorMessage(MsgResources.TheUrlIsRequired);
                        return false;
                    }
                    else if (!(ConnectionModel.Credentials.PassPortalUrl.ToLowerInvariant().StartsWith("https://") || ConnectionModel.Credentials.PassPortalUrl.ToLowerInvariant().StartsWith("http://")))
                    {
                        DialogResult result = UIManager.ShowYesNoQuestionMessage(MsgResources.TheUrlDoesntStartWithHttpOrHttpsDoYouWantToContinue, false);
                        if (result != DialogResult.Yes)
                        {
                            return false;
                        }
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when all five tested fields are empty.
        /// `PassPortalPasswordCredentialName` is not tested, so a selection holding only a
        /// credential name still counts as none.
        /// </summary>
        private bool IsNoPasswordSelected()
        {
            if (String.IsNullOrEmpty(ConnectionModel.Credentials.PassPortalPasswordID))
            {
                if (String.IsNullOrEmpty(ConnectionModel.Credentials.PassPortalPasswordClientID))
                {
                    if (String.IsNullOrEmpty(ConnectionModel.Credentials.PassPortalPasswordClientName))
                    {
                        if (String.IsNullOrEmpty(ConnectionModel.Credentials.PassPortalPasswordDescription))
                        {
                            if (String.IsNullOrEmpty(ConnectionModel.Credentials.PassPortalPasswordUserName))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Formats the resource string with, in order, the client name, credential name, user name
        /// and description of the stored selection.
        /// </summary>
        void UpdateDescription()
        {
            this.EntryDescription = String.Format(MsgResources.ClientNameWCredentialTypeXUsernameYDescriptionZ, ConnectionModel.Credentials.PassPortalPasswordClientName, ConnectionModel.Credentials.PassPortalPasswordCredentialName, ConnectionModel.Credentials.PassPortalPasswordUserName, ConnectionModel.Credentials.PassPortalPasswordDescription);
        }
        #endregion
    }
}
