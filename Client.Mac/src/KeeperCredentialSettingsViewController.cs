/*
 * Edits a connection's Keeper credential settings. AwakeFromNib binds the password control to
 * ConnectionModel.Credentials.KeeperPassword and locks the credential field, so the chosen record
 * can only be changed through the browse button. Browsing first resolves a master username and
 * password, either from the user-level settings or from the connection itself. It then runs a
 * record-picker sheet and writes the picked record's title and uid back to the model. Before OK is
 * accepted, the stored password is wiped when the connection is set to always prompt.
 */
using System;
using AppKit;
using Foundation;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("KeeperCredentialSettingsViewController")]
    [EditorForTypeDescriptor(typeof(KeeperCredentialResolverConnectionTypeDescriptor))]
	public class KeeperCredentialSettingsViewController : BaseSettingsViewController
	{
        #region outlets

        [Outlet ("pvPassword")]
        private PasswordView pvPassword { get; set; }

        [Outlet]
        NSTextField textCredential { get; set; }

        /// <summary>
        /// Disposes each outlet that is still set and nulls it, so a second call finds nothing to
        /// release.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (textCredential != null)
            {
                textCredential.Dispose();
                textCredential = null;
            }

            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }
        }
        #endregion outlets
        
        #region Constructors / Destructors

        public KeeperCredentialSettingsViewController (IntPtr handle) : base (handle)
		{
        }

		[Export ("initWithCoder:")]
		public KeeperCredentialSettingsViewController (NSCoder coder) : base (coder)
		{
        }

        /// <summary>
        /// Loads the nib named after KeeperCredentialSettingsView from the main bundle and passes
        /// the descriptor to the base controller.
        /// </summary>
        public KeeperCredentialSettingsViewController (IConnectionTypeDescriptor descriptor) : base (descriptor, nameof(KeeperCredentialSettingsView), NSBundle.MainBundle){
        }

        #endregion Constructors / Destructors
        #region actions

        [Action ("butBrowse_Click:")]
        private void ButBrowseClick(NSObject sender)
        {
            string masterUsername=string.Empty;
            string masterPassword=string.Empty;

            // User-level settings take priority over the credentials stored on this connection.
            if(this.ConnectionModel.Credentials.KeeperUseMyAccountSettings)
            {
                // If either stored value is missing, the account settings dialog is shown; when it
                // returns false, browsing stops without opening the picker.
                if(string.IsNullOrEmpty(DataSourceManager.UserSettings.KeeperUsername) || string.IsNullOrEmpty(DataSourceManager.UserSettings.KeeperPassword))
                {            
                    if (!Kernel.UIService.ShowKeeperMyAccountSettings())
                    {
                        return;
                    }
                }
                // These are read after the dialog, so values just entered there are the ones used.
                masterUsername = DataSourceManager.UserSettings.KeeperUsername;
                masterPassword = DataSourceManager.UserSettings.KeeperPassword;
            }
            else
            {
                    masterUsername = this.ConnectionModel.Credentials.KeeperUsername;
                    if(this.ConnectionModel.Credentials.KeeperAlwaysPromptForPassword)
                    {
                        // The password is asked for on every browse and is only passed to the
                        // picker, never written to the model.
                        masterPassword = Kernel.UIService.ShowLoginPassword(Properties.BusinessResources.CredentialResolverConnectionType_KeeperEnterprise, null);
                    }
                    else
                    {                        
                        masterPassword = this.ConnectionModel.Credentials.KeeperPassword;
                    }
            }               
                // The using block disposes the sheet controller once its result has been read.
                using (var viewController = new SelectKeeperCredentialsViewController(masterUsername, masterPassword))
                {
                    var result = DialogHelper.RunSheetForController(viewController);
                    // Only OK writes back; any other result leaves the current account name and id
                    // unchanged.
                    if (result == System.Windows.Forms.DialogResult.OK)
                    {
                        this.ConnectionModel.Credentials.KeeperAccountName = viewController.KeeperRecordCredentials.Title;
                        this.ConnectionModel.Credentials.KeeperAccountId = viewController.KeeperRecordCredentials.Uid;
                    }                       
                }
        }

        #endregion actions
        #region properties

        public KeeperCredentialSettingsView View
        {
            get
            {
                return (KeeperCredentialSettingsView)base.View;
            }
        }       

        #endregion properties

        #region Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // ContinuouslyUpdatesValue pushes each keystroke into the model rather than waiting
            // for editing to end.
            this.pvPassword.TextField.Bind("Value", this.ConnectionModel.Credentials, "KeeperPassword", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });
            this.pvPassword.ShowToggleButton = true;
            this.pvPassword.ShowOptionButton = false;

            // UseSecured and Preview are both driven from KeeperPassword through the
            // negate-boolean transformer.
            this.pvPassword.Bind("UseSecured", this.ConnectionModel.Credentials, "KeeperPassword", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
            this.pvPassword.Bind("Preview", this.ConnectionModel.Credentials, "KeeperPassword", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });

            // The credential field is display-only; its value changes only when a record is
            // picked.
            textCredential.Enabled = false;
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }
            // With always-prompt on, the password typed into the control is cleared so it is not
            // kept with the connection.
            if (this.ConnectionModel.Credentials.KeeperAlwaysPromptForPassword)
            {
                this.ConnectionModel.Credentials.KeeperPassword = string.Empty;
            }
            return true;   
        }
        #endregion Methods        
	}
}
