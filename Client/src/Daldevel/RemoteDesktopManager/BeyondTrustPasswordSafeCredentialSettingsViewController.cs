/*
 * Edits the settings of a BeyondTrust Password Safe credential entry. LoadView builds a grid of
 * controls bound by key path to ConnectionModel.Credentials, so edits go straight into the model.
 * The host and entry rows each have a button that opens a picker and writes the choice back into
 * the same credential properties. CanLoginFromControls is the shared validation gate:
 * OnBeforeOKClick runs it before OK is accepted, and SelectEntry runs it before contacting the
 * server. SelectEntry builds a login from either the user's My Account settings or the fields on
 * this form, lets the user pick an account from the safe, and stores that account's id and name.
 */
using System;
using Client;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Helpers;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Registers this controller as the editor for the BeyondTrust credential resolver descriptor.
	/// </summary>
	[EditorForTypeDescriptor(typeof(BeyondTrustPasswordSafeCredentialResolverConnectionTypeDescriptor))]
	public class BeyondTrustPasswordSafeCredentialSettingsViewController : BaseSettingsViewController
	{
		const float BUTTON_WIDTH = 20;
		/// <summary>
		/// Shared widths keep every label column and text field aligned; the two password rows use
		/// TEXTFIELD_WIDTH + 20, which is 320.
		/// </summary>
		const int LABEL_WIDTH = 150;
		const int TEXTFIELD_WIDTH = 300;
		
		/// <summary>
		/// Set by SelectEntry from the reader's request ID for the chosen account; if that ID is
		/// empty, SelectEntry stops before it writes the entry id and name.
		/// </summary>
		string entryRequestId;

		public BeyondTrustPasswordSafeCredentialSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor) { }

		public bool CanLoginFromControls()
		{
			if (String.IsNullOrEmpty(this.ConnectionModel.Credentials.BeyondTrustPasswordSafeHost))
			{
				UIManager.ShowErrorMessage(MsgResources.TheHostIsRequired);
				return false;
			}
			if (!this.ConnectionModel.Credentials.BeyondTrustPasswordSafeHost.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && 
			    !this.ConnectionModel.Credentials.BeyondTrustPasswordSafeHost.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				UIManager.ShowErrorMessage(MsgResources.TheHostRequiresAValidHttpOrHttpsUrl);
				return false;
			}
			
			if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.BeyondTrustPasswordSafeUsername) && !this.ConnectionModel.Credentials.BeyondTrustPasswordSafeUseMyAccountSettings)
			{
				UIManager.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
				return false;
			}
			return true;
		}

		public override void LoadView()
		{
			base.LoadView();

			
			// ContinuouslyUpdatesValue pushes each keystroke into the model, so validation sees
			// the current text even while a field still has focus.
			var binding = new BindingOptions { ContinuouslyUpdatesValue = true };
			// Controls bound with this negating transformer are enabled only while "use my account
			// settings" is unchecked.
			var bindingNegativeTransformer = new BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName };

			var grid = new UIGrid.UIGrid(this.Class.Name);
			var box = grid.CreateBox(false);

			// Host
			var hostTextFieldCell = new UITextFieldCell(TEXTFIELD_WIDTH) { RightPadding = 1 };
			hostTextFieldCell.NativeTextField.Bind("value", this, "connectionModel.credentials.beyondTrustPasswordSafeHost", binding);
			var hostButton = new UIButtonCell(NSImage.ImageNamed(NSImageName.Network), true);
			// The helper is given both the attach and the detach action for the button's Activated
			// event, not just the handler.
			EventSubscriptionHandler.RegisterEventHandler((o, e) => this.SelectHost(o, e), handler => hostButton.NativeButton.Activated += handler, handler => hostButton.NativeButton.Activated -= handler);
			box.CreateStandardRow(new UILabelCell(UIResources.lblHost, LABEL_WIDTH, true), hostTextFieldCell, hostButton);

			// Use my acount
			var chkUseMyAccount = new UICheckBoxCell(UIResources.lblUseMyAccountSettings);
			chkUseMyAccount.NativeButton.Bind("value", this, "connectionModel.credentials.beyondTrustPasswordSafeUseMyAccountSettings", binding);
			box.CreateCheckboxRow(new UISpaceCell(LABEL_WIDTH), chkUseMyAccount);

			// User name
			var userNameTextFieldCell = new UITextFieldCell(TEXTFIELD_WIDTH);
			userNameTextFieldCell.NativeTextField.Bind("value", this, "connectionModel.credentials.beyondTrustPasswordSafeUsername", binding);
			// Username, domain, password and always-ask are disabled when My Account settings are
			// on, because SelectEntry then takes username, domain and password from those settings
			// instead.
			userNameTextFieldCell.NativeTextField.Bind("enabled", this, "connectionModel.credentials.beyondTrustPasswordSafeUseMyAccountSettings", bindingNegativeTransformer);

			box.CreateStandardRow(new UILabelCell(UIResources.lblUserName, LABEL_WIDTH, true), userNameTextFieldCell);

			// Domain
			var domainTextFieldCell = new UITextFieldCell(TEXTFIELD_WIDTH);
			domainTextFieldCell.NativeTextField.Bind("value", this, "connectionModel.credentials.beyondTrustPasswordSafeDomain", binding);
			domainTextFieldCell.NativeTextField.Bind("enabled", this, "connectionModel.credentials.beyondTrustPasswordSafeUseMyAccountSettings", bindingNegativeTransformer);

			box.CreateStandardRow(new UILabelCell(UIResources.lblDomain, LABEL_WIDTH, true), domainTextFieldCell);

			// Password
			var passwordTextFieldCell = new UIPasswordViewCell(this.Engine, TEXTFIELD_WIDTH + 20);
			passwordTextFieldCell.NativePasswordView.TextField.Bind("value", this, "connectionModel.credentials.beyondTrustPasswordSafePassword", binding);
			passwordTextFieldCell.NativePasswordView.Bind("enabled", this, "connectionModel.credentials.beyondTrustPasswordSafeUseMyAccountSettings", bindingNegativeTransformer);

			passwordTextFieldCell.NativePasswordView.ShowToggleButton = true;
			passwordTextFieldCell.NativePasswordView.ShowOptionButton = false;
			box.CreateStandardRow(new UILabelCell(UIResources.gbPasswords, LABEL_WIDTH, true), passwordTextFieldCell);

			var chkAlwaysPasswordAsk = new UICheckBoxCell(UIResources.lblAlwaysAskPassword);
			chkAlwaysPasswordAsk.NativeButton.Bind("value", this, "connectionModel.credentials.beyondTrustPasswordSafeAlwaysAskPassword", binding);
			chkAlwaysPasswordAsk.NativeButton.Bind("enabled", this, "connectionModel.credentials.beyondTrustPasswordSafeUseMyAccountSettings", bindingNegativeTransformer);
			box.CreateStandardRow(new UISpaceCell(LABEL_WIDTH), chkAlwaysPasswordAsk);

			// Application api key
			var apiPasswordTextFieldCell = new UIPasswordViewCell(this.Engine, TEXTFIELD_WIDTH + 20);
			// The API key has no enabled binding, so it stays editable, and SelectEntry takes it
			// from this form whichever credential source is chosen.
			apiPasswordTextFieldCell.NativePasswordView.TextField.Bind("value", this, "connectionModel.credentials.beyondTrustPasswordSafeApplicationAPIKey", binding);

			apiPasswordTextFieldCell.NativePasswordView.ShowToggleButton = true;
			apiPasswordTextFieldCell.NativePasswordView.ShowOptionButton = false;
			box.CreateStandardRow(new UILabelCell(UIResources.lblApplicationAPIKey, LABEL_WIDTH, true), apiPasswordTextFieldCell);

			// Entry name
			var entryTextFieldCell = new UITextFieldCell(TEXTFIELD_WIDTH) { RightPadding = 1 };
			// The entry name is read-only here; it changes only when SelectEntry runs from the
			// button beside it.
			entryTextFieldCell.Enabled = false;
			entryTextFieldCell.NativeTextField.Bind("value", this, "connectionModel.credentials.beyondTrustPasswordSafeEntryName", binding);
			var entryButtonCell = new UIButtonCell(NSImage.ImageNamed(NSImageName.Network), true);
			EventSubscriptionHandler.RegisterEventHandler((o, e) => this.SelectEntry(o, e), handler => entryButtonCell.NativeButton.Activated += handler, handler => entryButtonCell.NativeButton.Activated -= handler);
			box.CreateStandardRow(new UILabelCell(UIResources.lblEntry, LABEL_WIDTH, true), entryTextFieldCell, entryButtonCell);

			// Prompt with list
			var chkAlwaysPromptWithList = new UICheckBoxCell(UIResources.lblAlwaysPromptWithList);
			chkAlwaysPromptWithList.NativeButton.Bind("value", this, "connectionModel.credentials.beyondTrustPasswordSafeAlwaysPromptWithList", binding);
			box.CreateStandardRow(new UISpaceCell(LABEL_WIDTH), chkAlwaysPromptWithList);

			grid.EmbedUnder(this.View);
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
				return false;

			// The license check runs after base validation but before the field checks, so an
			// unlicensed user sees the license outcome rather than field errors.
			if (!RegistrationManager.IsLicensed(this.Engine, Licensing.Enums.Product.PasswordSafe, true))
				return false;

			return CanLoginFromControls();
		}

		void SelectEntry(object sender, EventArgs e)
		{
			if (!CanLoginFromControls())
				return;

			string username, domain, password;

			// With My Account settings, credentials come from the user's settings at the
			// configured save location. If no username is stored there, the settings dialog opens
			// and the settings are reloaded; cancelling the dialog ends the selection.
			if (this.ConnectionModel.Credentials.BeyondTrustPasswordSafeUseMyAccountSettings)
			{
				var settings = MyAccountSettingsManager.GetUserSettings(Engine, this.Engine.Context.UserSettings.BeyondTrustPasswordSafeSaveLocation);
				if (string.IsNullOrEmpty(settings.BeyondTrustPasswordSafeUsername))
				{
					if (!Kernel.UIService.ShowMyAccountSettings(this.Engine, MyAccountSettingsType.BeyondTrustPasswordSafe))
						return; //User cancelled
					settings = MyAccountSettingsManager.GetUserSettings(Engine, this.Engine.Context.UserSettings.BeyondTrustPasswordSafeSaveLocation);
				}

				// These values are read from the settings object fetched after any dialog.
				username = settings.BeyondTrustPasswordSafeUsername;
				domain = settings.BeyondTrustPasswordSafeDomain;
				password = settings.BeyondTrustPasswordSafePassword;

				// When the password is kept only in memory, the in-memory fields must be set up
				// first, and the user may cancel. The password read from settings is then replaced
				// by the in-memory value.
				if (settings.BeyondTrustPasswordSafeKeepPasswordInMemory)
				{
					if (!InMemoryFieldManager.SetupInMemoryFields(this.Engine, this.ConnectionModel.Connection))
						return; //User cancelled
					password = InMemoryFieldManager.GetInMemoryFieldValue("6DD17193-A122-43C3-A5A8-69962B3893BE");
				}
			}
			else
			{
				username = this.ConnectionModel.Credentials.BeyondTrustPasswordSafeUsername;
				domain = this.ConnectionModel.Credentials.BeyondTrustPasswordSafeDomain;
				password = this.ConnectionModel.Credentials.BeyondTrustPasswordSafePassword;
			}

			// Host and API key always come from this form, whatever source supplied the username,
			// domain and password.
			var cred = new BeyondTrustPasswordSafeConsoleAPICredential();
			cred.Host = this.ConnectionModel.Credentials.BeyondTrustPasswordSafeHost;
			cred.Username = username;
			cred.Domain = domain;
			cred.Password = password;
			cred.ApplicationAPIKey = this.ConnectionModel.Credentials.BeyondTrustPasswordSafeApplicationAPIKey;

			var reader = new BeyondTrustPasswordSafeConsoleReader(cred);

			var vc = new SelectBeyondTrustSafePasswordViewController(this.Engine, reader);
			using (vc)
			{
				// The picker runs as a sheet; any result other than OK leaves the credentials
				// unchanged.
				if (DialogHelper.RunSheetForController(vc, true) != System.Windows.Forms.DialogResult.OK)
				{
					return;
				}
			}

			var result = vc.SelectedSafeAccount;
			// A null selection or an empty request ID returns without touching EntryId or
			// EntryName, so both are written together or not at all.
			if (result == null)
				return;

			this.entryRequestId = reader.GetRequestID(result);
			if (String.IsNullOrEmpty(this.entryRequestId))
				return;

			this.ConnectionModel.Credentials.BeyondTrustPasswordSafeEntryId = result.AccountID;
			this.ConnectionModel.Credentials.BeyondTrustPasswordSafeEntryName = result.Account;
		}

		void SelectHost(object sender, EventArgs e)
		{
			// Opens the host picker; a null or empty result keeps the current host.
			string result = Kernel.UIService.SelectHost(null);
			if (!String.IsNullOrEmpty(result))
			{
				this.ConnectionModel.Credentials.BeyondTrustPasswordSafeHost = result;
			}
		}
	}
}
