/*
 * Backs a view where the user picks how a remote desktop connection's gateway password is kept: in
 * the connection model, in a local credential store keyed by the gateway hostname, or through
 * another credential connection. The three StorePassword* flags are key-value observable views of
 * one enum field, so exactly one reads true, and selecting one empties the model fields that the
 * others use. AwakeFromNib chooses the starting flag from the model, binds the model password
 * control and enables Clear if a local credential already exists. Editing the local field enables
 * Save. Save writes the credential and Clear deletes it.
 */
using System;
using System.CodeDom.Compiler;
using Foundation;
using AppKit;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Special;
using Daldevel.RemoteDesktopManager.Utils;
using Client;
using Client.Scaffolds;
using Client.Views.Connections.CredentialSettings;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.UI;
using Client.Presenters;
using Client.Touch;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RemoteDesktopConnectionGatewayCredentialsViewController")]
	public class RemoteDesktopConnectionGatewayCredentialsViewController : BaseViewController
	{
		private enum StorePassword
		{
		    Database,
		    LocalMachine,
		    Credential
		};

	    /// <summary>
	    /// Single backing value for all three StorePassword* flags; its default is Database until
	    /// AwakeFromNib selects a choice.
	    /// </summary>
	    private StorePassword _storePassword;
	    private ConnectionModel _connectionModel;

		public RemoteDesktopConnectionGatewayCredentialsViewController(IntPtr handle) : base(handle)
		{
		}

	    // Called when created from unmanaged code
	    [Export("initWithCoder:")]
	    public RemoteDesktopConnectionGatewayCredentialsViewController(NSCoder coder) : base(coder)
	    {
	    }

	    /// <summary>
	    /// Loads the nib named by the constant from the main bundle. The gateway hostname becomes
	    /// the local credential key, so an empty hostname makes Save and Clear do nothing.
	    /// </summary>
	    public RemoteDesktopConnectionGatewayCredentialsViewController(ConnectionModel connectionModel) : base(Constants.RemoteDesktopConnectionGatewayCredentialsViewController, NSBundle.MainBundle)
	    {
	        _connectionModel = connectionModel;
	        Model = connectionModel.RDPConnection;
	        CredentialTarget = connectionModel.RDPConnection.GatewayHostname;
	    }

        #region Outlets

        [Outlet]
        AppKit.NSButton butClearPassword { get; set; }

        [Outlet]
        AppKit.NSButton butSavePassword { get; set; }

        [Outlet]
        Client.Controls.RDMPasswordView passwordDatabase { get; set; }

        [Outlet]
        AppKit.NSSecureTextField txtLocalComputerPassword { get; set; }

        #endregion
    
        //strongly typed view accessor
        public new RemoteDesktopConnectionGatewayCredentialsView View
        {
            get
            {
                return (RemoteDesktopConnectionGatewayCredentialsView)base.View;
            }
        }

	  	#region Actions

        [Action("butClearPassword_Click:")]
        private void butClearPassword_Click(Foundation.NSObject sender)
        {
            // Clear does nothing without a target or when the data source settings disable local
            // passwords.
            if (string.IsNullOrEmpty(CredentialTarget)) return;
            if (Kernel.ConnectionService.DataSourceSettings.DisableLocalPassword) return;
            Kernel.CredentialService.Delete(CredentialTarget);
            // After deleting, the field is emptied and both buttons are disabled until the text is
            // edited again.
            txtLocalComputerPassword.StringValue = string.Empty;
            CanClearPassword = false;
            CanSavePassword = false;
        }

        [Action("butSavePassword_Click:")]
        private void butSavePassword_Click(Foundation.NSObject sender)
        {
            if (string.IsNullOrEmpty(CredentialTarget)) return;
            if (Kernel.ConnectionService.DataSourceSettings.DisableLocalPassword) return;
            // Writes the local field's text under the gateway hostname; the same two guards as
            // Clear apply first.
            this.SaveCredential(Model.GatewayUserName, CredentialTarget);
        }

	    #endregion

	    /// <summary>
	    /// Disposes each outlet that is set and nulls it, so a released outlet is not touched
	    /// again.
	    /// </summary>
	    private void ReleaseDesignerOutlets()
	    {
            if (butClearPassword != null)
            {
                butClearPassword.Dispose();
                butClearPassword = null;
            }

            if (butSavePassword != null)
	        {
	            butSavePassword.Dispose();
	            butSavePassword = null;
	        }

            if (txtLocalComputerPassword != null)
            {
                txtLocalComputerPassword.Dispose();
                txtLocalComputerPassword = null;
            }

            if (passwordDatabase != null)
            {
                passwordDatabase.Dispose();
                passwordDatabase = null;
            }
	    }

	    #region Properties

        private bool _canClearPassword;
        [Export("canClearPassword")]
        public bool CanClearPassword
        {
            get { return _canClearPassword; }
            set
            {
                // An unchanged value returns early, so bound observers get no change notification.
                // Otherwise WillChangeValue and DidChangeValue bracket the write for key-value
                // observing.
                if (value == _canClearPassword) return;
                WillChangeValue(Constants.RemoteDesktopConnectionGatewayCredentialsViewController_CanClearPassword);
                _canClearPassword = value;
                DidChangeValue(Constants.RemoteDesktopConnectionGatewayCredentialsViewController_CanClearPassword);
            }
        }

        private bool _canSavePassword;
        [Export("canSavePassword")]
        public bool CanSavePassword
        {
            get { return _canSavePassword; }
            set
            {
                if (value == _canSavePassword) return;
                WillChangeValue(Constants.RemoteDesktopConnectionGatewayCredentialsViewController_CanSavePassword);
                _canSavePassword = value;
                DidChangeValue(Constants.RemoteDesktopConnectionGatewayCredentialsViewController_CanSavePassword);
            }
        }

	    private RDPConnectionModel _model;
        [Export("model")]
        public RDPConnectionModel Model
	    {
	        get { return _model; }
	        private set { _model = value; }
	    }

        [Export("storePasswordCredential")]
        public bool StorePasswordCredential
        {
            get { return _storePassword == StorePassword.Credential; }
            set
            {
                // A set only acts when another choice is active, and then it selects Credential
                // for either value. A true value also empties the model's gateway password.
                if (_storePassword != StorePassword.Credential)
                {
                    WillChangeValue(Constants.RemoteDesktopCredentialPropsDialogController_StorePasswordCredential);
                    _storePassword = StorePassword.Credential;
                    if (value) Model.GatewayPassword = string.Empty;
                    DidChangeValue(Constants.RemoteDesktopCredentialPropsDialogController_StorePasswordCredential);
                }
            }
        }

        [Export("storePasswordDatabase")]
        public bool StorePasswordDatabase
        {
            get { return _storePassword == StorePassword.Database; }
            set
            {
                if (_storePassword != StorePassword.Database)
                {
                    WillChangeValue(Constants.RemoteDesktopCredentialPropsDialogController_StorePasswordDatabase);
                    _storePassword = StorePassword.Database;
                    // Choosing Database drops any credential connection link and keeps the typed
                    // password.
                    if (value) Model.GatewayCredentialConnectionID = string.Empty;
                    DidChangeValue(Constants.RemoteDesktopCredentialPropsDialogController_StorePasswordDatabase);
                }
            }
        }

        [Export("storePasswordLocalMachine")]
        public bool StorePasswordLocalMachine
        {
            get { return _storePassword == StorePassword.LocalMachine; }
            set
            {
                if (_storePassword != StorePassword.LocalMachine)
                {
                    WillChangeValue(Constants.RemoteDesktopCredentialPropsDialogController_StorePasswordLocalMachine);
                    _storePassword = StorePassword.LocalMachine;
                    // Choosing LocalMachine empties both model fields, because the password then
                    // lives only in the credential store.
                    if (value)
                    {
                        Model.GatewayPassword = string.Empty;
                        Model.GatewayCredentialConnectionID = string.Empty;
                    }
                    DidChangeValue(Constants.RemoteDesktopCredentialPropsDialogController_StorePasswordLocalMachine);
                }
            }
        }

	    /// <summary>
	    /// Gateway hostname, used as the target name for every credential store read, write and
	    /// delete here.
	    /// </summary>
	    private string CredentialTarget { get; set; }

        /// <summary>
        /// Each setter notifies only its own key. These methods tell key-value observing that each
        /// flag also depends on the other two, so all three bound controls refresh together.
        /// </summary>
        [Export("keyPathsForValuesAffectingStorePasswordCredential")]
        public static NSSet KeyPathForValuesAffectingStorePasswordCredential()
        {
            return new NSSet(Constants.RemoteDesktopCredentialPropsDialogController_StorePasswordLocalMachine, Constants.RemoteDesktopCredentialPropsDialogController_StorePasswordDatabase);
        }

        [Export("keyPathsForValuesAffectingStorePasswordDatabase")]
        public static NSSet KeyPathForValuesAffectingStorePasswordDatabase()
        {
            return new NSSet(Constants.RemoteDesktopCredentialPropsDialogController_StorePasswordLocalMachine, Constants.RemoteDesktopCredentialPropsDialogController_StorePasswordCredential);
        }

        [Export("keyPathsForValuesAffectingStorePasswordLocalMachine")]
        public static NSSet KeyPathForValuesAffectingStorePasswordLocalMachine()
        {
            return new NSSet(Constants.RemoteDesktopCredentialPropsDialogController_StorePasswordCredential, Constants.RemoteDesktopCredentialPropsDialogController_StorePasswordDatabase);
        }
	    #endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // When hosted in a dialog, OK is relabelled Close and Cancel is hidden.
            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = UIResources.butClose;
                DialogHost.CancelButton.Hidden = true;
            }

            // Example: ID set and present in AvailableCredentials gives Credential. ID set but
            // missing shows a warning and falls back to LocalMachine, which also empties the ID.
            // No ID and no password gives LocalMachine. Otherwise Database is chosen.
            if (!string.IsNullOrEmpty(Model.GatewayCredentialConnectionID))
            {
                // Copies the ID into a local variable so the lambda below reads a fixed value.
                var credentialConnectionId = Model.GatewayCredentialConnectionID;
                if (Model.AvailableCredentials.ToManagedArray<ConnectionModel>().Any(p => p.ID == credentialConnectionId))
                {
                    StorePasswordCredential = true;
                }
                else
                {
                    Kernel.UIService.ShowValidationMessage(MsgResources.UnableToFindTheCredentialsSessionForTheGatewayThisSettingWillBeLost);
                    StorePasswordLocalMachine = true;
                }
            }
            else if (string.IsNullOrEmpty(Model.GatewayPassword))
            {
                StorePasswordLocalMachine = true;
            }
            else
            {
                // _storePassword already starts as Database, so this setter returns early and
                // clears nothing.
                StorePasswordDatabase = true;
            }

            // Database password
	        passwordDatabase.TouchConnection = _connectionModel.Connection;
            passwordDatabase.ShowOptionButton = false;
            passwordDatabase.ShowToggleButton = true;
            // The password text is bound to the key path in that constant on this controller, and
            // it updates on every edit, not only on commit.
            passwordDatabase.TextField.Bind(new NSString(Constants.NSBindingObserveCurrentValue), this, Constants.RemoteDesktopConnectionGatewayCredentialsViewController_ModelGatewayPassword, NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            // The password control is enabled only while the Database choice is selected.
            passwordDatabase.Bind(new NSString(Constants.NSEnabledBinding), this, Constants.RemoteDesktopCredentialPropsDialogController_StorePasswordDatabase, ObjectHelper.NSDictionaryEmpty);

            // Local machine
            txtLocalComputerPassword.WeakDelegate = this;
            // Clear starts enabled only when the store already holds a credential for the
            // hostname.
            CanClearPassword = Kernel.CredentialService.TargetNameExists(CredentialTarget);
        }

        [Export("controlTextDidChange:")]
        public void ControlTextDidChange(NSNotification notification)
        {
          // Any edit enables Save, which stays on until a save succeeds or Clear runs.
          CanSavePassword = true;
        }
	  
        private void SaveCredential(string userName, string target)
        {
            try
            {
                var clearText = txtLocalComputerPassword.StringValue;
				// Stores the full gateway user name, with variables expanded, along with the
				// field's clear text under the given target.
				Kernel.CredentialService.Write(target, VariableManager.ExpandVariables(Model.GatewayUserNameFull), clearText, Constants.RemoteDesktopConnectionGatewayCredentialsViewController_CredentialDescription);
                // The credential now exists, so Clear is enabled and Save is disabled until the
                // next edit.
                CanClearPassword = true;
                CanSavePassword = false;
            }
            catch (Exception e)
            {
                // A failed write is logged and shown to the user; the Clear and Save states then stay
                // as they were.
                LogManager.LogSilentError(e, true);
                Kernel.UIService.ShowValidationMessage(e.Message);
            }
           
        }

	}
}
