/*
 * Builds the settings editor for a Keeper credential entry as a grid whose controls are bound
 * through key-value binding to ConnectionModel and to properties of this controller. LoadView
 * creates the rows and keeps two rows and the action button cell in fields. A key-value observer
 * on the login type then shows or hides the password row and the always-ask checkbox. The action
 * button runs ClickedButton, which gathers a username and password, loads the vault and records
 * through KeeperManager and shows a sheet to pick one record. OnBeforeOKClick blanks values that
 * the chosen options leave unused, and Release detaches the button handler.
 */
using System;
using System.Windows.Forms;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[EditorForTypeDescriptor(typeof(KeeperCredentialResolverConnectionTypeDescriptor))]
	public class KeeperCredentialSettingsViewController : BaseSettingsViewController
	{
		/// <summary>
		/// Checkbox row for always asking the password; SimpleObserveValueEventHandler shows it
		/// only for the Default login type.
		/// </summary>
		UIRow _logintypeconnectcell;

		/// <summary>
		/// Kept in a field so Release can detach ClickedButton from its native button.
		/// </summary>
		UIButtonCell _selectkeeperaccountcell;

		/// <summary>
		/// Master password row, visible only when the login type is Default.
		/// </summary>
		UIRow _autogeneratepasswordrow;

		public KeeperCredentialSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public KeeperCredentialSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public KeeperCredentialSettingsViewController(IConnectionTypeDescriptor descriptor)
			: base(descriptor, string.Empty, NSBundle.MainBundle)
		{
		}

		public override void LoadView()
		{
			var grid = new UIGrid.UIGrid(AccessIdentifiersEnum.KeeperCredentialsConnectionGrid);
			var box = grid.CreateBox();

			var loginTypecell = new UIPopUpButtonCell(200.0f);
			// The choices come from this controller's LoginTypeChoices, the selected tag is the
			// stored login type, and the popup is disabled while IsReadOnly is true.
			loginTypecell.NativeControl.Bind("objectValues", this, "LoginTypeChoices");
			loginTypecell.NativeControl.Bind("selectedTag", this, "ConnectionModel.Connection.Credentials.KeeperLoginType");
			loginTypecell.NativeControl.Bind("enabled", this, "IsReadOnly", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
			box.CreateStandardRow(new UILabelCell(UIResources.lblLoginType, 160, true), loginTypecell);

			var button = new UICheckBoxCell(UIResources.lblUseMyAccountSettings);
			button.NativeButton.Bind("value", this, "ConnectionModel.Credentials.KeeperUseMyAccountSettings");
			var useMyAccountCheckbox = box.CreateCheckboxRow(new UISpaceCell(160), button);

			var emailTextField = new UITextFieldCell();
			emailTextField.NativeTextField.Bind("value", this, "ConnectionModel.Credentials.KeeperUsername");
			// The email can be edited only while the account settings are not used.
			emailTextField.NativeTextField.Bind("enabled", this, "ConnectionModel.Credentials.KeeperUseMyAccountSettings", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
			box.CreateStandardRow(new UILabelCell(UIResources.lblEmail, 160, true), emailTextField);

			var passwordCell = new UIPasswordViewCell();
			passwordCell.NativePasswordView.ShowToggleButton = true;
			passwordCell.NativePasswordView.ShowOptionButton = false;
			// ContinuouslyUpdatesValue writes every keystroke to the model instead of waiting for
			// editing to end.
			passwordCell.NativePasswordView.TextField.Bind("value", this, "ConnectionModel.Credentials.KeeperPassword", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });
			// Disabled while the password is always asked for, and read-only while the account
			// settings are used.
			passwordCell.NativePasswordView.Bind("enabled", this, "ConnectionModel.Credentials.KeeperAlwaysPromptForPassword", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
			passwordCell.NativePasswordView.Bind("editable", this, "ConnectionModel.Credentials.KeeperUseMyAccountSettings", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
			_autogeneratepasswordrow = box.CreateStandardRow(new UILabelCell(UIResources.lblMasterPassword, 160, true), passwordCell);

			button = new UICheckBoxCell(UIResources.lblAlwaysAskPassword);
			button.NativeButton.Bind("value", this, "ConnectionModel.Credentials.KeeperAlwaysPromptForPassword");
			button.NativeButton.Bind("enabled", this, "ConnectionModel.Credentials.KeeperUseMyAccountSettings", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
			_logintypeconnectcell = box.CreateCheckboxRow(new UISpaceCell(160), button);

			var credentialsTextField = new UITextFieldCell { RightPadding = 1 };
			credentialsTextField.NativeTextField.Bind("value", this, "ConnectionModel.Credentials.KeeperAccountName");
			// Display only; the value changes only when a record is picked in ClickedButton.
			credentialsTextField.NativeTextField.Enabled = false;

			_selectkeeperaccountcell = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), true);
			// Disabled while the always-prompt-with-list checkbox is on; OnBeforeOKClick also
			// clears any stored account in that case.
			_selectkeeperaccountcell.NativeButton.Bind("enabled", this, "ConnectionModel.Credentials.KeeperAlwaysPromptWithList", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
			_selectkeeperaccountcell.NativeButton.Activated += ClickedButton;
			var credenentialsrow = box.CreateStandardRow(new UILabelCell(UIResources.lblCredentials, 160, true), credentialsTextField, _selectkeeperaccountcell);

			button = new UICheckBoxCell(UIResources.lblAlwaysPromptWithList);
			button.NativeButton.Bind("value", this, "ConnectionModel.Credentials.KeeperAlwaysPromptWithList");
			var promptAlwaysWithListRow = box.CreateCheckboxRow(new UISpaceCell(160), button);

			View = new BaseView(new CoreGraphics.CGRect(0, 0, 300, 200));
			grid.EmbedUnder(View);

			// The Initial option calls the handler once right away, so visibility matches the
			// stored login type at open; it must run after the rows above exist, because the
			// handler uses their fields.
			ObservingHandler.StartObserving(this, "ConnectionModel.Connection.Credentials.KeeperLoginType", NSKeyValueObservingOptions.Initial, SimpleObserveValueEventHandler);
		}

		void ClickedButton(object sender, EventArgs e)
		{
			string password;
			string username;
			// With account settings, the credentials come from the user settings; otherwise from
			// this entry, asking for the password if that option is on.
			if (ConnectionModel.Credentials.KeeperUseMyAccountSettings)
			{
				// If either the saved username or the saved password is empty, the account
				// settings dialog opens; when it returns false, nothing further happens, and on
				// success both values are read again.
				if (string.IsNullOrEmpty(DataSourceManager.UserSettings.KeeperUsername)
					|| string.IsNullOrEmpty(DataSourceManager.UserSettings.KeeperPassword))
				{
					//Prompt to enter
					var settingsSucces = Kernel.UIService.ShowKeeperMyAccountSettings();
					if (!settingsSucces)
					{
						return;
					}
				}

				username = DataSourceManager.UserSettings.KeeperUsername;
				password = DataSourceManager.UserSettings.KeeperPassword;
			}
			else
			{
				username = ConnectionModel.Credentials.KeeperUsername;
				if (ConnectionModel.Credentials.KeeperAlwaysPromptForPassword)
				{
					password = Kernel.UIService.ShowLoginPassword(Properties.BusinessResources.CredentialResolverConnectionType_KeeperEnterprise, null, null);
				}
				else
				{
					password = ConnectionModel.Credentials.KeeperPassword;
				}
			}

			KeeperSecurity.Vault.VaultOnline vault;
			Business.KeeperRecord[] records;
			// Any exception from GetAccounts ends the click quietly, with no message and no sheet.
			try
			{
				(vault, records) = Managers.KeeperManager.GetAccounts(ConnectionModel.Connection.Credentials.KeeperLoginType, username, password);
			}
			catch (System.Exception)
			{
				return;
			}


			// A null vault or a null record list also ends the click without showing the sheet.
			if (vault == null || records == null)
			{
				return;
			}


			// The using block disposes the selection controller once the sheet has closed.
			using (var controller = new SelectKeeperCredentialsViewController(vault, records, ConnectionModel.Connection.Credentials.KeeperLoginType, username, password))
			{
				// Only an OK result writes the picked record's Title and Uid back; any other
				// result keeps the stored account.
				if (DialogHelper.RunSheetForController(controller) == DialogResult.OK)
				{
					ConnectionModel.Credentials.KeeperAccountName = controller.KeeperRecordCredentials.Title;
					ConnectionModel.Credentials.KeeperAccountId = controller.KeeperRecordCredentials.Uid;
				}
			}
		}

		/// <summary>
		/// Runs the base check first and stops if it fails, then blanks unused values. For example,
		/// with the account settings on, both username and password become empty; with another
		/// login type, the password is cleared even if one was typed.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			if (ConnectionModel.Credentials.KeeperUseMyAccountSettings)
			{
				ConnectionModel.Credentials.KeeperUsername = string.Empty;
			}

			if (ConnectionModel.Credentials.KeeperUseMyAccountSettings || ConnectionModel.Credentials.KeeperAlwaysPromptForPassword
				|| ConnectionModel.Connection.Credentials.KeeperLoginType != KeeperLoginType.Default)
			{
				ConnectionModel.Credentials.KeeperPassword = string.Empty;
			}

			// When the list is always shown, a record picked earlier is dropped so none is saved.
			if (ConnectionModel.Credentials.KeeperAlwaysPromptWithList)
			{
				ConnectionModel.Credentials.KeeperAccountName = string.Empty;
				ConnectionModel.Credentials.KeeperAccountId = string.Empty;
			}

			return true;
		}

		/// <summary>
		/// Detaches the button handler only when the base release succeeds; the null checks cover
		/// LoadView never having run.
		/// </summary>
		public override bool Release()
		{
			if (!base.Release())
			{
				return false;
			}

			if (_selectkeeperaccountcell?.NativeButton != null)
			{
				_selectkeeperaccountcell.NativeButton.Activated -= ClickedButton;
			}


			return true;
		}

		/// <summary>
		/// Both rows follow the same rule: visible only when the login type is Default.
		/// </summary>
		void SimpleObserveValueEventHandler()
		{
			_autogeneratepasswordrow.Visible = ConnectionModel.Connection.Credentials.KeeperLoginType == KeeperLoginType.Default;
			_logintypeconnectcell.Visible = ConnectionModel.Connection.Credentials.KeeperLoginType == KeeperLoginType.Default;
		}
	}
}
