/*
 * Edits credentials for a Zoho Vault account entry. ZohoVaultSettingsView is the plain view loaded
 * from the nib, and ZohoVaultSettingsViewController binds the password and passphrase fields to
 * ConnectionModel.Credentials in AwakeFromNib. The browse action validates the credentials and
 * asks for a password when prompting is on. It then initializes the vault service and lets the
 * user pick an account, whose ID and name are saved. OnBeforeOKClick runs the same
 * ValidateCredentials check and requires a chosen account unless ZohoVaultAlwaysPromptWithList is
 * set. It then clears the values that are asked for later.
 */
using System;
using AppKit;
using Core;
using Foundation;
using PasswordManagerAccess.ZohoVault;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Client;
using Client.Controls;



namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// A typed view for the controller below, with no behaviour beyond the runtime constructors.
    /// </summary>
    [Register("ZohoVaultSettingsView")]
    public class ZohoVaultSettingsView : BaseView
    {
        #region Constructor

        public ZohoVaultSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ZohoVaultSettingsView(NSCoder coder) : base(coder)
        {

        }

        #endregion

        private void ReleaseDesignerOutlets()
        {
        }
    }


    /// <summary>
    /// Registered under the Objective-C name the nib uses and tied to
    /// ZohoVaultCredentialResolverConnectionTypeDescriptor.
    /// </summary>
    [EditorForTypeDescriptor(typeof(ZohoVaultCredentialResolverConnectionTypeDescriptor))]
    [Register("ZohoVaultSettingsViewController")]
    public class ZohoVaultSettingsViewController : BaseSettingsViewController
    {
        #region Constructor

        public ZohoVaultSettingsViewController(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public ZohoVaultSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Used when the controller is created in code; it passes Strings.ZoholVaultConnection and
        /// the main bundle to the base.
        /// </summary>
        public ZohoVaultSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, Strings.ZoholVaultConnection, Foundation.NSBundle.MainBundle)
        { }


        #endregion

        #region Outlets

        [Outlet]
        private RDMPasswordView pvPassphrase { get; set; }

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// Hides the base View with a typed cast, which throws if the loaded view is of another
        /// type.
        /// </summary>
        public new ZohoVaultSettingsView View
        {
            get { return (ZohoVaultSettingsView)base.View; }
        }

        #endregion

        #region Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.pvPassword.ShowToggleButton = true;
            this.pvPassword.ShowOptionButton = true;
            // The continuous-update option copies each keystroke into ZohoVaultPassword.
            this.pvPassword.TextField.Bind("stringValue".ToNSString(), ConnectionModel.Credentials, "ZohoVaultPassword", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            // Through the negate transformer, the field is enabled only while
            // ZohoVaultAlwaysPromptForPassword is false; in prompt mode OnBeforeOKClick clears any
            // typed password anyway.
            this.pvPassword.Bind("enabled".ToNSString(), ConnectionModel.Credentials, "ZohoVaultAlwaysPromptForPassword", NSDictionary.FromObjectAndKey((Foundation.NSObject)AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            this.pvPassword.Bind("hidden".ToNSString(), this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
            // The "value" binding on the same view also follows "loginEnabled".
            this.pvPassword.Bind("value".ToNSString(), this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
            this.pvPassword.Bind("Password".ToNSString(), ConnectionModel, "Password", ObjectHelper.NSDictionaryEmpty);





            this.pvPassphrase.ShowToggleButton = true;
            this.pvPassphrase.ShowOptionButton = true;
            // The passphrase has no prompt option, so this field is never disabled, and
            // ValidateCredentials requires a passphrase in every case.
            this.pvPassphrase.TextField.Bind("stringValue".ToNSString(), ConnectionModel.Credentials, "ZohoVaultPassphrase", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            this.pvPassphrase.Bind("value".ToNSString(), this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
            this.pvPassphrase.Bind("hidden".ToNSString(), this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
            // Unlike pvPassword, whose Password binding points at the connection-level Password,
            // this binding uses the same credential key as the text field.
            this.pvPassphrase.Bind("Password".ToNSString(), ConnectionModel.Credentials, "ZohoVaultPassphrase", ObjectHelper.NSDictionaryEmpty);

        }


        public override bool OnBeforeOKClick()
        {
            if (base.OnBeforeOKClick() == false)
            {
                return false;
            }

            if (!this.ValidateCredentials())
            {
                return false;
            }

            // An account is required only when ZohoVaultAlwaysPromptWithList is off; an empty
            // ZohoVaultAccountID keeps the sheet open.
            if (!ConnectionModel.Credentials.ZohoVaultAlwaysPromptWithList)
            {
                if (string.IsNullOrEmpty(ConnectionModel.Credentials.ZohoVaultAccountID))
                {
                    bool result = Kernel.UIService.ShowErrorMessage(MsgResources.YouMustSelectAnAccount);
                    return false;
                }
            }
            // This runs after validation, which accepts an empty password in this mode, so a
            // prompted password is not saved.
            if (ConnectionModel.Credentials.ZohoVaultAlwaysPromptForPassword)
            {
                ConnectionModel.Credentials.ZohoVaultPassword = string.Empty;
            }
            // When the list option is on, a previously picked account is discarded so none is
            // stored.
            if (ConnectionModel.Credentials.ZohoVaultAlwaysPromptWithList)
            {
                ConnectionModel.Credentials.ZohoVaultAccountID = string.Empty;
                ConnectionModel.Credentials.ZohoVaultAccountName = string.Empty;
            }

            return true;
        }

        /// <summary>
        /// Shows one error for the first failing check and returns false. The username and
        /// passphrase are always required, and an empty password is allowed only with
        /// ZohoVaultAlwaysPromptForPassword. For example, a set username, an empty password and
        /// prompting off produce ThePasswordIsRequired.
        /// </summary>
        private bool ValidateCredentials()
        {
            if (string.IsNullOrEmpty(ConnectionModel.Credentials.ZohoVaultUsername))
            {
                bool result = Kernel.UIService.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }
            if (string.IsNullOrEmpty(ConnectionModel.Credentials.ZohoVaultPassword))
            {
                if (!ConnectionModel.Credentials.ZohoVaultAlwaysPromptForPassword)
                {
                    bool result = Kernel.UIService.ShowErrorMessage(MsgResources.ThePasswordIsRequired);
                    return false;
                }
            }
            if (string.IsNullOrEmpty(ConnectionModel.Credentials.ZohoVaultPassphrase))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.ThePassphraseIsRequired);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Disposes each outlet that is still set and clears it, so a second call does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (this.pvPassword != null)
            {
                this.pvPassword.Dispose();
                this.pvPassword = null;
            }

            if (this.pvPassphrase != null)
            {
                this.pvPassphrase.Dispose();
                this.pvPassphrase = null;
            }
        }
        #endregion

        #region Link Events
        [Action("butBrowseClick:")]
        private void butBrowseClick(NSObject sender)
        {

            if (!this.ValidateCredentials())
            {
                return;
            }
            // The stored password is used unless prompting is on; in that case ShowZohoLogin
            // supplies one for this lookup only, and it is not written to the model.
            string password = ConnectionModel.Credentials.ZohoVaultPassword;
            if (ConnectionModel.Credentials.ZohoVaultAlwaysPromptForPassword)
            {
                Daldevel.RemoteDesktopManager.Services.IZohoLoginResult zohoResult = Kernel.UIService.ShowZohoLogin();

                if (zohoResult.Cancel)
                {
                    return;
                }
                password = zohoResult.Password;
            }

            // If InitializeVault returns false, the action ends without changing the stored
            // account.
            if (!Kernel.ZohoVaultService.InitializeVault(ConnectionModel.Credentials.ZohoVaultUsername, password, ConnectionModel.Credentials.ZohoVaultPassphrase))
            {
                return;
            }
            // The selection dialog receives the same username, password and passphrase that
            // initialized the vault.
            Core.ISelectedZohoVaultEntry result = Kernel.UIService.ShowSelectZohoVaulEntry(ConnectionModel.Credentials.ZohoVaultUsername, password, ConnectionModel.Credentials.ZohoVaultPassphrase);

            // Cancelling, or returning no account below, leaves the stored account unchanged.
            if (result.Canceled)
            {
                return;
            }

            Account account = result.Account;

            if (account == null)
            {
                return;
            }

            // Only the ID and name are kept, and OnBeforeOKClick later checks the ID.
            ConnectionModel.Credentials.ZohoVaultAccountID = account.Id;
            ConnectionModel.Credentials.ZohoVaultAccountName = account.Name;
            
        }


        #endregion

    }
}
