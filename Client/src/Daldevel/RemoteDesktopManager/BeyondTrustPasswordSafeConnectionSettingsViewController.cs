/*
 * Edits the settings of a BeyondTrust Password Safe connection in an AppKit sheet, binding the
 * password and API key fields to the connection model through key-value coding. A refresh logs in
 * with the entered credentials, fetches the managed accounts, publishes their distinct system
 * names and always logs out. Choosing a system, observed on this controller itself, filters the
 * account list, while observers on the model toggle the password field with the credential source
 * mode and set the session type from the account's default access type. Observers added in
 * AwakeFromNib must be removed in Release, and OnBeforeOKClick validates the fields before the
 * sheet is accepted.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using System.Linq;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;

using System.Security;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Core;
using Core.Map;
using Core.Service;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Options;
using Daldevel.RemoteDesktopManager.PAMProviders;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("BeyondTrustPasswordSafeConnectionSettingsViewController")]
	[EditorForTypeDescriptor(typeof(BeyondTrustPasswordSafeConnectionTypeDescriptor))]
	public class BeyondTrustPasswordSafeConnectionSettingsViewController : BaseSettingsViewController
	{
		#region Fields

		/// <summary>
		/// Full account list from the last successful refresh; it stays null until then, so the
		/// system observer yields an empty account list.
		/// </summary>
		private BeyondTrustPasswordSafeConsoleAccountModel[] _accounts;
		private string _selectedSystem;
		private string[] _systems;
		/// <summary>
		/// Starts true and is recomputed from the credential source mode in AwakeFromNib.
		/// </summary>
		private bool _loginEnabled = true;

		#endregion

		#region Constructor

		public BeyondTrustPasswordSafeConnectionSettingsViewController (IntPtr handle) : base (handle)
		{
			
		}

		[Export("initWithCoder:")]
		public BeyondTrustPasswordSafeConnectionSettingsViewController (NSCoder coder) : base(coder)
		{

		}

		/// <summary>
		/// Loads the nib named after this class from the main bundle.
		/// </summary>
		public BeyondTrustPasswordSafeConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "BeyondTrustPasswordSafeConnectionSettingsViewController", NSBundle.MainBundle)
		{

		}

		#endregion

		#region Binding Properties

		/// <summary>
		/// The setter brackets the change with WillChangeValue and DidChangeValue so bindings and
		/// this controller's own "system" observer see it; writing the field directly would skip
		/// the account filtering.
		/// </summary>
		[Export("system")]
		public string SelectedSystem
		{
			get { return this._selectedSystem; }
			set
			{
				WillChangeValue("system");
				this._selectedSystem = value;
				DidChangeValue("system");
			}
		}

		[Export("systems")]
		public string[] Systems
		{
			get { return this._systems; }
			set
			{
				WillChangeValue("systems");
				this._systems = value;
				DidChangeValue("systems");
			}
		}

		[Outlet] private RDMPasswordView pvPassword { get; set; }

		[Outlet] private RDMPasswordView pvAPIKey { get; set; }

		public new BeyondTrustPasswordSafeConnectionSettingsView View
		{
			get { return (BeyondTrustPasswordSafeConnectionSettingsView) base.View; }
		}

		/// <summary>
		/// Private yet exported, so the password field's "enabled" binding can read it.
		/// </summary>
		[Export("loginEnabled")]
		private bool LoginEnabled
		{
			get { return this._loginEnabled; }
			set
			{
				WillChangeValue("loginEnabled");
				this._loginEnabled = value;
				DidChangeValue("loginEnabled");
			}
		}
		#endregion

		#region Private Functions

		/// <summary>
		/// Builds a credential from the model values as they are now, so edits made before pressing
		/// refresh are used.
		/// </summary>
		private void PopulateCredentialAccount()
		{
			var credentials = new BeyondTrustPasswordSafeConsoleAPICredential
			{
				Host = ConnectionModel.BeyondTrust.Host,
				Username = ConnectionModel.BeyondTrust.UserName,
				Domain = ConnectionModel.BeyondTrust.Domain,
				Password = ConnectionModel.BeyondTrust.Password,
				ApplicationAPIKey = ConnectionModel.BeyondTrust.ApplicationAPIKey,
			};

			try
			{
				// Only the login runs under the wait progress; the account fetch runs after it
				// returns, on the same credential.
				Kernel.UIService.ShowWaitProgress(MsgResources.LoadingAccountList, () => BeyondTrustPasswordSafeConsoleHelper.Login(credentials),null);
				var accounts = BeyondTrustPasswordSafeConsoleHelper.GetManagedAccounts(credentials);
				this._accounts = accounts.Select(x => new BeyondTrustPasswordSafeConsoleAccountModel(x)).ToArray();
				
				// Accounts on systems A, A and B give the list A, B.
				Systems = this._accounts.Select(x => x.System).Distinct().ToArray();
				// Clearing the system fires the system observer, which refilters the
				// account list by the empty name and clears the chosen account, so the user has to
				// pick again after every reload.
				SelectedSystem = string.Empty;
			}
			catch (Exception e)
			{
				// A failure is logged and shown. The previous system and account lists stay as
				// they were.
				LogManager.LogDebug(e, false, true);
				Kernel.UIService.ShowErrorMessage(e.Message);
			}
			finally
			{
				// Runs even when login or the fetch throws, so the logout also follows a failed
				// login.
				BeyondTrustPasswordSafeConsoleHelper.LogOut(credentials);
			}
		}

		/// <summary>
		/// Disposes each outlet that is set and clears it, so a second call does nothing.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (this.pvAPIKey != null)
			{
				this.pvAPIKey.Dispose();
				this.pvAPIKey = null;
			}
			if (this.pvPassword != null)
			{
				this.pvPassword.Dispose();
				this.pvPassword = null;
			}
		}
		#endregion

		#region Override Methods

		[Action("butRefresh_Click:")]
		private void butRefresh_Click(NSObject sender)
		{
			PopulateCredentialAccount();
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.pvPassword.ShowToggleButton = true;
			this.pvPassword.ShowOptionButton = true;
			this.pvAPIKey.ShowToggleButton = true;
			this.pvAPIKey.ShowOptionButton = true;
			// The API key field's enabled state is not bound, so it stays editable in every
			// credential source mode.
			this.pvPassword.TextField.Bind(Extensions.ToNSString("value"), ConnectionModel.BeyondTrust, "password", ObjectHelper.NSDictionaryEmpty);
			this.pvPassword.Bind(Extensions.ToNSString("enabled"), this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
			this.pvAPIKey.TextField.Bind(Extensions.ToNSString("value"), ConnectionModel.BeyondTrust, "applicationAPIKey", ObjectHelper.NSDictionaryEmpty);

			// Seeds one-item system and account lists from the saved connection so the stored
			// choice shows before any refresh. This runs before the "system" observer is added
			// below, so it does not clear the account.
			this.Systems = new[] { this.ConnectionModel.Connection.BeyondTrustPasswordSafeConsole.SystemName };
			this.SelectedSystem = this.ConnectionModel.Connection.BeyondTrustPasswordSafeConsole.SystemName;
			var account = new BeyondTrustPasswordSafeConsoleAccountModel(new BeyondTrustPasswordSafeConsoleAccount()
			{
				Account = this.ConnectionModel.Connection.BeyondTrustPasswordSafeConsole.AccountName,
				AccountID = this.ConnectionModel.Connection.BeyondTrustPasswordSafeConsole.AccountID,
				System = this.ConnectionModel.Connection.BeyondTrustPasswordSafeConsole.SystemName,
				SystemID = this.ConnectionModel.Connection.BeyondTrustPasswordSafeConsole.SystemID,
			});
			this.ConnectionModel.BeyondTrust.Accounts = new[] { account };
			this.ConnectionModel.BeyondTrust.Account = account;

			// A null mode model gives false, disabling the password field.
			this.LoginEnabled = this.ConnectionModel.CredentialSourceModeValue?.Value == (int)BeyondTrustPasswordSafeConsoleCredentialSourceMode.Login;

			// These three registrations must match the removals in Release.
			this.ConnectionModel.AddObserver(this, "credentialSourceModeValue", NSKeyValueObservingOptions.New, IntPtr.Zero);
			AddObserver(this, "system", NSKeyValueObservingOptions.New, IntPtr.Zero);
			this.ConnectionModel.BeyondTrust.AddObserver(this, "sessionAccessType", NSKeyValueObservingOptions.New, IntPtr.Zero);
		}

		/// <summary>
		/// Handled key paths return early; any other notification goes to the base class.
		/// </summary>
		public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
		{
			if (ofObject == this.ConnectionModel)
			{
				if (keyPath == "credentialSourceModeValue")
				{
					var addressTypeModel = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
					// A missing or non-EnumValueModel new value disables the password field.
					this.LoginEnabled = addressTypeModel != null && addressTypeModel.Value == (int)BeyondTrustPasswordSafeConsoleCredentialSourceMode.Login;
					return;
				}
			}
			else if (ofObject == this)
			{
				if (keyPath == "system")
				{
					// With system B chosen, only accounts whose System is B remain; the chosen
					// account is then cleared, since it may belong to another system.
					this.ConnectionModel.BeyondTrust.Accounts = this._accounts == null ? new BeyondTrustPasswordSafeConsoleAccountModel[0] : this._accounts.Where(x => x.System == this.SelectedSystem).ToArray();
					this.ConnectionModel.BeyondTrust.Account = null;
					return;
				}
			}
			else if (ofObject == this.ConnectionModel.BeyondTrust)
			{
				if (keyPath == "sessionAccessType")
				{
					if (this.ConnectionModel.BeyondTrust.Account == null)
					{
						return;
					}
					// Matching is case-insensitive, so "RDP" and "rdp" both pick RDP; any other
					// value leaves the session type unchanged.
					switch (this.ConnectionModel.BeyondTrust.Account.DefaultAccessType.ToLowerInvariant())
					{
						case "rdp":
							this.ConnectionModel.BeyondTrust.SetSessionType(BeyondTrustPasswordSafeConsoleSessionType.RDP);
							break;
						case "ssh":
							this.ConnectionModel.BeyondTrust.SetSessionType(BeyondTrustPasswordSafeConsoleSessionType.SSH);
							break;
					}
					return;
				}
			}
			base.ObserveValue(keyPath, ofObject, change, context);
		}
		
		#endregion

		#region Override Methods

		/// <summary>
		/// Checks run in order, and only the first failure is shown before returning false; true is
		/// returned only when every check passes.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			// The host is only required when the host repository is not used.
			if (string.IsNullOrEmpty(this.ConnectionModel.BeyondTrust.Host) && !this.ConnectionModel.UseHostRepository)
			{
				UIManager.ShowWarningMessage(MsgResources.TheHostIsRequired);
				return false;
			}
			if (!this.ConnectionModel.UseHostRepository && !this.ConnectionModel.BeyondTrust.Host.ToLowerInvariant().StartsWith("http://", StringComparison.CurrentCulture) && !this.ConnectionModel.BeyondTrust.Host.ToLowerInvariant().StartsWith("https://", StringComparison.CurrentCulture))
			{
				if (!this.ConnectionModel.UseHostRepository)
				{
					UIManager.ShowWarningMessage(MsgResources.TheUrlNeedToStartWithHttpOrHttps);
					return false;
				}
			}
			// A user name is needed only in login mode, matching the enabled state of the password
			// field.
			if (string.IsNullOrEmpty(this.ConnectionModel.BeyondTrust.UserName) && this.LoginEnabled)
			{
				UIManager.ShowWarningMessage(MsgResources.TheUserNameIsRequired);
				return false;
			}
			// The API key is required in every credential source mode.
			if (string.IsNullOrEmpty(this.ConnectionModel.BeyondTrust.ApplicationAPIKey))
			{
				UIManager.ShowWarningMessage(MsgResources.TheApplicationAPIKeyIsRequired);
				return false;
			}
			// Account and system IDs come from the chosen account, so picking a system without an
			// account fails here.
			if (string.IsNullOrEmpty(this.ConnectionModel.BeyondTrust.AccountID))
			{
				UIManager.ShowWarningMessage(MsgResources.YouMustSelectAnAccount);
				return false;
			}
			if (string.IsNullOrEmpty(this.ConnectionModel.BeyondTrust.SystemID))
			{
				UIManager.ShowWarningMessage(MsgResources.YouMustSelectASystem);
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// If the base class refuses to release, the observers stay registered and false is
		/// returned.
		/// </summary>
		public override bool Release()
		{
			if (!base.Release())
			{
				return false;
			}

			this.ConnectionModel.RemoveObserver(this, "credentialSourceModeValue", IntPtr.Zero);
			RemoveObserver(this, "system", IntPtr.Zero);
			this.ConnectionModel.BeyondTrust.RemoveObserver(this, "sessionAccessType", IntPtr.Zero);
			return true;
		}

		#endregion
	}

	/// <summary>
	/// Only provides the native and nib constructors for the shared base view; it adds no behavior.
	/// </summary>
	[Register ("EmbeddedBeyondTrustPasswordSafeConsoleView")]
	public class EmbeddedBeyondTrustPasswordSafeConsoleView : BaseView
	{
		public EmbeddedBeyondTrustPasswordSafeConsoleView (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public EmbeddedBeyondTrustPasswordSafeConsoleView(NSCoder coder) : base(coder)
		{
		}

		private void ReleaseDesignerOutlets()
		{
		}
	}
}
