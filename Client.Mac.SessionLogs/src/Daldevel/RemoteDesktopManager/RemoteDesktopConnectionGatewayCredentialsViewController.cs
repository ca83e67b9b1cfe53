/*
 * Hosts the gateway-credentials panel of an RDP connection, where the user picks one of three
 * places for the gateway password: a stored credential entry, the database, or the local machine's
 * credential store. The three StorePassword* properties share one enum field and are tied together
 * for key-value observing, so switching one updates the bindings of all three. AwakeFromNib picks
 * the starting mode from the model, binds the database password field to Model.GatewayPassword,
 * and reads whether a local credential already exists. The Save and Clear buttons then write or
 * delete that local credential, keyed by the gateway host name.
 */
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RemoteDesktopConnectionGatewayCredentialsViewController")]
    public class RemoteDesktopConnectionGatewayCredentialsViewController : BaseViewController
    {
        [Export("canClearPassword")]
		public bool CanClearPassword
		{
			set
			{
				// The check skips the KVO notifications when the value is unchanged, so bound
				// controls are not told of changes that did not happen.
				if (value != this._canClearPassword)
				{
					WillChangeValue("canClearPassword");
					this._canClearPassword = value;
					DidChangeValue("canClearPassword");
				}
			}
			get
			{
				return this._canClearPassword;
			}
		}

		//---------------------------------------------------------------------------------------
		[Export("canSavePassword")]
		public bool CanSavePassword
		{
			set
			{
				if (value != this._canSavePassword)
				{
					WillChangeValue("canSavePassword");
					this._canSavePassword = value;
					DidChangeValue("canSavePassword");
				}
			}
			get
			{
				return this._canSavePassword;
			}
		}

		//---------------------------------------------------------------------------------------
		[Export("model")]
		public RDPConnectionModel Model { get; private set; }

		//---------------------------------------------------------------------------------------
		[Export("storePasswordCredential")]
		public bool StorePasswordCredential
		{
			get
			{
				// Reads true only while Credential is the single active mode in _storePassword.
				return this._storePassword == StorePassword.Credential;
			}
			set
			{
				// Nothing happens, and no notification is sent, when Credential is already the
				// mode. On a switch with a true value, the typed password is emptied because this
				// mode takes the password from the credential entry named by
				// GatewayCredentialConnectionID.
				if (this._storePassword != StorePassword.Credential)
				{
					WillChangeValue("storePasswordCredential");
					this._storePassword = StorePassword.Credential;
					if (value)
					{
						Model.GatewayPassword = string.Empty;
					}
					DidChangeValue("storePasswordCredential");
				}
			}
		}

		//---------------------------------------------------------------------------------------
		[Export("storePasswordDatabase")]
		public bool StorePasswordDatabase
		{
			get
			{
				return this._storePassword == StorePassword.Database;
			}
			set
			{
				// On a switch with a true value, the credential link is emptied so that only the
				// password stored in the model is used.
				if (this._storePassword != StorePassword.Database)
				{
					WillChangeValue("storePasswordDatabase");
					this._storePassword = StorePassword.Database;
					if (value)
					{
						Model.GatewayCredentialConnectionID = string.Empty;
					}
					DidChangeValue("storePasswordDatabase");
				}
			}
		}

		//----------------------------------------------------------------------
		[Export("storePasswordLocalMachine")]
		public bool StorePasswordLocalMachine
		{
			get
			{
				return this._storePassword == StorePassword.LocalMachine;
			}
			set
			{
				// On a switch with a true value, both the model password and the credential link
				// are emptied, because this mode reads the password from the local credential
				// store instead.
				if (this._storePassword != StorePassword.LocalMachine)
				{
					WillChangeValue("storePasswordLocalMachine");
					this._storePassword = StorePassword.LocalMachine;
					if (value)
					{
						Model.GatewayPassword = string.Empty;
						Model.GatewayCredentialConnectionID = string.Empty;
					}
					DidChangeValue("storePasswordLocalMachine");
				}
			}
		}

		//----------------------------------------------------------------------
		[Export("keyPathsForValuesAffectingStorePasswordCredential")]
		public static NSSet KeyPathForValuesAffectingStorePasswordCredential()
		{
			return new NSSet(new[] { "storePasswordLocalMachine", "storePasswordDatabase" });
		}

		//----------------------------------------------------------------------
		[Export("keyPathsForValuesAffectingStorePasswordDatabase")]
		public static NSSet KeyPathForValuesAffectingStorePasswordDatabase()
		{
			return new NSSet(new[] { "storePasswordLocalMachine", "storePasswordCredential" });
		}

		//----------------------------------------------------------------------
		[Export("keyPathsForValuesAffectingStorePasswordLocalMachine")]
		public static NSSet KeyPathForValuesAffectingStorePasswordLocalMachine()
		{
			return new NSSet(new[] { "storePasswordCredential", "storePasswordDatabase" });
		}

		//---------------------------------------------------------------------------------------
		public new RemoteDesktopConnectionGatewayCredentialsView View => (RemoteDesktopConnectionGatewayCredentialsView)base.View;

		/// <summary>
		/// Database is the first member, so a new controller starts in Database mode before
		/// AwakeFromNib runs.
		/// </summary>
		private enum StorePassword
		{
			Database,
			LocalMachine,
			Credential
		}

		private StorePassword _storePassword;
		private bool _canClearPassword;
		private bool _canSavePassword;
		/// <summary>
		/// Supplies the touch connection handed to the database password view.
		/// </summary>
		private ConnectionModel _currentConnection;
		/// <summary>
		/// Name under which the local password is written, checked and deleted in the credential
		/// service. It is set from the gateway host name.
		/// </summary>
		private string _credentialTarget;

		//---------------------------------------------------------------------------------------
		[Outlet]
		private NSButton butClearPassword { get; set; }

		//---------------------------------------------------------------------------------------
		[Outlet]
		private NSButton butSavePassword { get; set; }

		//---------------------------------------------------------------------------------------
		[Outlet]
		private RDMPasswordView passwordDatabase { get; set; }

		//---------------------------------------------------------------------------------------
		[Outlet]
		private NSSecureTextField txtLocalComputerPassword { get; set; }

		//---------------------------------------------------------------------------------------
		private string CredentialTarget
		{
			get
			{
				return _credentialTarget;
			}
			set
			{
				_credentialTarget = value;
			}
		}

		//---------------------------------------------------------------------------------------
		public RemoteDesktopConnectionGatewayCredentialsViewController (nint handle) : base (handle)
        {
        }

        //---------------------------------------------------------------------------------------
        [Export("initWithCoder:")]
        public RemoteDesktopConnectionGatewayCredentialsViewController (NSCoder coder) : base(coder)
        {
        }

        //---------------------------------------------------------------------------------------
        public RemoteDesktopConnectionGatewayCredentialsViewController (ConnectionModel connectionModel) : base("RemoteDesktopConnectionGatewayCredentialsViewController", NSBundle.MainBundle)
        {
			// The gateway host name becomes the credential target, so two connections with the
			// same gateway share one local credential.
			_currentConnection = connectionModel;
			this.Model = connectionModel.RDPConnection;
			this.CredentialTarget = connectionModel.RDPConnection.GatewayHostname;
		}

		//---------------------------------------------------------------------------------------
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			if(this.DialogHost != null)
			{
				this.DialogHost.OKButton.Title = UIResources.butClose;
				this.DialogHost.CancelButton.Hidden = true;
			}

			// The saved mode is inferred from the model: a credential link wins, then an empty
			// password means local machine, and otherwise the database.
			if (!string.IsNullOrEmpty(this.Model.GatewayCredentialConnectionID))
			{
				string gw = this.Model.GatewayCredentialConnectionID;
				// The native AvailableCredentials array is wrapped as ConnectionModel objects and
				// searched for an entry whose ID equals the stored link.
				if(System.Linq.Enumerable.Any<ConnectionModel>(NSArray.ArrayFromHandle<ConnectionModel>(this.Model.AvailableCredentials.Handle), (ConnectionModel entry) => {
					return entry.ID == gw;
				}))
				{
					StorePasswordCredential = true;
				}
				else
				{
					Kernel.UIService.ShowValidationMessage(MsgResources.UnableToFindTheCredentialsSessionForTheGatewayThisSettingWillBeLost);
					// Switching to local machine here also empties the dangling link and the
					// password, which is why the message warns that the setting will be lost.
					StorePasswordLocalMachine = true;
				}
			}
			else if (string.IsNullOrEmpty(this.Model.GatewayPassword))
			{
				StorePasswordLocalMachine = true;
			}
			else
			{
				// With the default already Database, this assignment is a no-op. No clearing is
				// needed, because this branch is reached only when the credential link is already
				// empty.
				StorePasswordDatabase = true;
			}

			this.passwordDatabase.TouchConnection = _currentConnection.Connection;
			this.passwordDatabase.ShowOptionButton = false;
			this.passwordDatabase.ShowToggleButton = true;

			// Continuous updates write Model.GatewayPassword on every keystroke instead of only
			// when editing ends.
			this.passwordDatabase.TextField.Bind(new NSString("value"), this, "Model.GatewayPassword", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			this.passwordDatabase.Bind(new NSString("connection"), this, "storePasswordDatabase", ObjectHelper.NSDictionaryEmpty);

			// Setting the delegate is what routes this field's edits to controlTextDidChange:
			// below.
			this.txtLocalComputerPassword.WeakDelegate = this;
			// Clear is enabled only if the credential store already holds an entry for the gateway
			// host.
			this.CanClearPassword = Kernel.CredentialService.TargetNameExists(CredentialTarget);
		}

		//----------------------------------------------------------------------
		[Export("controlTextDidChange:")]
		public void ControlTextDidChange (NSNotification notification)
		{
			// Any edit of the local password marks it as unsaved and enables the Save button.
			// Nothing is written until Save is clicked.
			this.CanSavePassword = true;
		}

		//----------------------------------------------------------------------
		[Action("butClearPassword_Click:")]
		private void butClearPassword_Click(NSObject sender)
		{
			// Without a target there is no key to delete. When local passwords are disabled by the
			// data source settings, the click does nothing.
			if (string.IsNullOrEmpty(this.CredentialTarget))
			{
				return;
			}
			if (Kernel.ConnectionService.DataSourceSettings.DisableLocalPassword)
			{
				return;
			}

			// After deleting, the field and both flags are reset, so neither button stays active
			// for a credential that no longer exists.
			Kernel.CredentialService.Delete(this.CredentialTarget);

			this.txtLocalComputerPassword.StringValue = string.Empty;
			this.CanClearPassword = false;
			this.CanSavePassword = false;
		}

		//----------------------------------------------------------------------
		[Action("butSavePassword_Click:")]
		private void butSavePassword_Click(NSObject sender)
		{
			// These are the same guards as in the Clear handler: a missing target or disabled
			// local passwords makes the click do nothing.
			if (string.IsNullOrEmpty(this.CredentialTarget))
			{
				return;
			}
			if (Kernel.ConnectionService.DataSourceSettings.DisableLocalPassword)
			{
				return;
			}

			SavePassword(this.Model.GatewayUserName, this.CredentialTarget);
		}

		//----------------------------------------------------------------------
		private void SavePassword(string credentialUsername, string credentialTarget)
		{
			try
			{
				// Variables in the full gateway user name are expanded before saving, so the
				// stored credential holds the resolved name.
				string userNameToExpand = this.Model.GatewayUserNameFull;

				string userName = VariableManager.ExpandVariables(userNameToExpand);

				// The password is stored under the credential target with the "LocalMachine" tag.
				// After a successful write, Clear becomes available and Save is disabled until the
				// next edit.
				Kernel.CredentialService.Write(credentialTarget, userName, this.txtLocalComputerPassword.StringValue, "LocalMachine");

				this.CanClearPassword = true;
				this.CanSavePassword = false;

			}
			catch(Exception ex)
			{
				// If the write fails, the flags are left unchanged. The error is logged and its
				// message is shown to the user.
				LogManager.LogSilentError(ex);
				Kernel.UIService.ShowValidationMessage(ex.Message);
			}
		}

		//----------------------------------------------------------------------
		private void ReleaseDesignerOutlets()
		{
			// Each outlet is disposed and then set to null, so calling this method again skips the
			// outlets it has already released.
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
	}
}
