/*
 * Edits the 1Password account settings: the view shows a login-method popup, email, secret key,
 * password, a keep-in-memory checkbox and a token field, each bound through Cocoa bindings to an
 * exported property. The property setters raise key-value notifications so the bound controls
 * refresh, and the bindings push user edits back into the backing fields. LoadSettings and
 * SaveSettings copy those fields to and from a DataSourceUserSettings object, while the save
 * location lives in the shared DataSourceManager.UserSettings. The selected login method decides
 * which rows are visible, and that switch only works once AddAccountSpecificRowsToBox has created
 * the rows.
 */
using System;
using AppKit;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Models;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.UIGrid;
using Foundation;
using ObjCRuntime;
using Daldevel.Utils;

namespace Client
{
	public partial class OnePasswordMyAccountSettingsViewController : BaseMyAccountSettingsViewController
	{
		/// <summary>
		/// Width of the label column. The keep-in-memory checkbox uses a spacer of this width so it
		/// lines up under the input cells.
		/// </summary>
		const int LABEL_WIDTH = 150;
		/// <summary>
		/// Width of every input cell in this view: the popup, the text field and the password
		/// views.
		/// </summary>
		const int TEXTFIELD_WIDTH = 300;

		/// <summary>
		/// Created on first read and then reused, so the popup and SelectedLoginMethod always work
		/// with the same item objects.
		/// </summary>
		NSArray availableLoginMethods;
		bool keepInMemory;
		string password;
		/// <summary>
		/// The row fields stay null until AddAccountSpecificRowsToBox runs. ChangeConnectionLogin
		/// keeps them so it can show or hide them later.
		/// </summary>
		UIRow rowConnectionToken;
		UIRow rowEmail;
		UIRow rowKeepInMemory;
		UIRow rowPassword;
		UIRow rowSecretKey;
		string secretKey;
		/// <summary>
		/// Holds the plain enum value. Row visibility and SaveSettings read it, and the popup
		/// reaches it only through SelectedLoginMethod.
		/// </summary>
		OnePasswordLoginMethod selectedLoginMethod;
		string token;
		string username;

		#region Constructor

		public OnePasswordMyAccountSettingsViewController(NativeHandle handle) : base(handle)
		{
			
		}

		[Export("initWithCoder:")]
		public OnePasswordMyAccountSettingsViewController(NSCoder coder) : base(coder)
		{
			
		}

		public OnePasswordMyAccountSettingsViewController(ConnectionEngine engine) : base(engine)
		{

		}
		#endregion

		protected override MyAccountSettingsType MyAccountSettingsType { get => MyAccountSettingsType.OnePassword; }

		#region Properties

		/// <summary>
		/// Lists every OnePasswordLoginMethod as item models. The popup shows each item's "text"
		/// value as its title.
		/// </summary>
		[Export("availableLoginMethods")]
		NSArray AvailableLoginMethods
		{
			get
			{
				if (availableLoginMethods == null)
				{
					availableLoginMethods = UIHelper.GetEnumValues<OnePasswordLoginMethod>(null);
				}
				return availableLoginMethods;
			}
		}

		[Export("connectionToken")]
		string ConnectionToken
		{
			get
			{
				return token;
			}
			set
			{
				// Each setter wraps the assignment in will/did change notifications, so any
				// control bound to the key picks up changes made in code, such as those from
				// LoadSettings or ClearFields.
				WillChangeValue("connectionToken");
				token = value;
				DidChangeValue("connectionToken");
			}
		}

		[Export("keepInMemory")]
		bool KeepInMemory
		{
			get
			{
				return keepInMemory;
			}
			set
			{
				WillChangeValue("keepInMemory");
				keepInMemory = value;
				DidChangeValue("keepInMemory");
			}
		}

		[Export("password")]
		string Password
		{
			get
			{
				return password;
			}
			set
			{
				WillChangeValue("password");
				password = value;
				DidChangeValue("password");
			}
		}

		[Export("secretKey")]
		string SecretKey
		{
			get
			{
				return secretKey;
			}
			set
			{
				WillChangeValue("secretKey");
				secretKey = value;
				DidChangeValue("secretKey");
			}
		}

		/// <summary>
		/// The getter returns the list item for the current method, and the popup binding pushes the
		/// user's choice into the setter. A null value, or one that is not a defined
		/// OnePasswordLoginMethod, falls back to Credentials, so the visible rows always match a known method.
		/// </summary>
		[Export("selectedLoginMethod")]
		EnumValueModel SelectedLoginMethod
		{
			get
			{
				// Scans the cached list for the item whose Value equals the current method. For
				// example, when the method is Credentials, it returns the Credentials item. It
				// returns null if nothing matches.
				for (nuint i = 0; i < AvailableLoginMethods.Count; i++)
				{
					EnumValueModel item = AvailableLoginMethods.GetItem<EnumValueModel>(i);
					if (item != null && (OnePasswordLoginMethod)item.Value == selectedLoginMethod)
					{
						return item;
					}
				}
				return null;
			}
			set
			{
				// Any value that is null or not a defined enum value falls back to Credentials.
				// Either way the change goes through SelectLoginMethod, which notifies observers
				// and refreshes the rows.
				if (value == null || !Enum.IsDefined(typeof(OnePasswordLoginMethod), value.Value))
				{
					SelectLoginMethod(OnePasswordLoginMethod.Credentials);
				}
				else
				{
					SelectLoginMethod((OnePasswordLoginMethod)value.Value);
				}
			}
		}

		[Export("username")]
		string Username
		{
			get
			{
				return username;
			}
			set
			{
				WillChangeValue("username");
				username = value;
				DidChangeValue("username");
			}
		}
		#endregion

		protected override void AddAccountSpecificRowsToBox(UIBox box)
		{
			// With continuous updates, each keystroke reaches the property right away instead of
			// waiting for editing to end.
			BindingOptions bindingOptions = new BindingOptions()
			{
				ContinuouslyUpdatesValue = true
			};

			#region LoginMethod

			UIPopUpButtonCell loginMethodCell = new UIPopUpButtonCell(TEXTFIELD_WIDTH);
			// The content binding supplies the item objects, contentValues supplies their titles,
			// and selectedObject links the chosen item to SelectedLoginMethod in both directions.
			loginMethodCell.NativeButton.Bind("content", this, "self.availableLoginMethods", null);
			loginMethodCell.NativeButton.Bind("contentValues", this, "self.availableLoginMethods.text", null);
			loginMethodCell.NativeButton.Bind("selectedObject", this, "self.selectedLoginMethod", null);
			box.CreateStandardRow(new UICell[] {
				new UILabelCell(UIResources.lblLoginMethod, LABEL_WIDTH, true),
				loginMethodCell
			});
			#endregion

			#region Username

			UITextFieldCell usernameCell = new UITextFieldCell(TEXTFIELD_WIDTH);
			usernameCell.NativeTextField.Bind("value", this, "username", bindingOptions);
			rowEmail = box.CreateStandardRow(new UICell[] {
				new UILabelCell(UIResources.lblEmail, LABEL_WIDTH, true),
				usernameCell
			});
			#endregion

			#region Secret

			UIPasswordViewCell secretCell = new UIPasswordViewCell(Engine, TEXTFIELD_WIDTH);
			secretCell.NativePasswordView.TextField.Bind("value", this, "secretKey", bindingOptions);
			// The password view hides its option button but keeps the button that reveals the
			// text. The token and password cells below use the same setup.
			secretCell.NativePasswordView.ShowOptionButton = false;
			secretCell.NativePasswordView.ShowToggleButton = true;
			rowSecretKey = box.CreateStandardRow(new UICell[] {
				new UILabelCell(UIResources.lblSecretKey, LABEL_WIDTH, true),
				secretCell
			});
			#endregion

			#region Password

			UIPasswordViewCell passwordCell = new UIPasswordViewCell(Engine, TEXTFIELD_WIDTH);
			passwordCell.NativePasswordView.TextField.Bind("value", this, "password", bindingOptions);
			// The enabled state is bound to keepInMemory through the negate transformer. When the
			// box is checked (true), the password field is disabled; when it is unchecked, the
			// field can be edited.
			passwordCell.NativePasswordView.Bind("enabled", this, "keepInMemory", new BindingOptions() {
				ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName
			});
			passwordCell.NativePasswordView.ShowOptionButton = false;
			passwordCell.NativePasswordView.ShowToggleButton = true;
			rowPassword = box.CreateStandardRow(new UICell[] {
				new UILabelCell(UIResources.lblPassword, LABEL_WIDTH, true),
				passwordCell
			});
			#endregion

			#region KeepInMemory

			UICheckBoxCell keepInMemoryCell = new UICheckBoxCell(UIResources.lblKeepInMemory, 200);
			keepInMemoryCell.NativeButton.Bind("value", this, "keepInMemory", null);
			rowKeepInMemory = box.CreateCheckboxRow(
				new UICell[]
				{
					new UISpaceCell(LABEL_WIDTH),
					keepInMemoryCell
				}
			);
			#endregion

			#region Token

			UIPasswordViewCell tokenCell = new UIPasswordViewCell(Engine, TEXTFIELD_WIDTH);
			tokenCell.NativePasswordView.TextField.Bind("value", this, "connectionToken", bindingOptions);
			tokenCell.NativePasswordView.ShowOptionButton = false;
			tokenCell.NativePasswordView.ShowToggleButton = true;
			rowConnectionToken = box.CreateStandardRow(new UICell[] {
				new UILabelCell(UIResources.lblToken, LABEL_WIDTH, true),
				tokenCell
			});
			#endregion

			// The rows exist now, so this applies the visibility for the current method. Any
			// earlier SelectLoginMethod call returned early because the rows were still null.
			ChangeConnectionLogin();
		}

		/// <summary>
		/// Resets the visible fields through their setters, so bound controls clear, and returns
		/// the login method to Credentials.
		/// </summary>
		protected override void ClearFields()
		{
			Username = string.Empty;
			Password = string.Empty;
			SecretKey = string.Empty;
			ConnectionToken = string.Empty;

			SelectLoginMethod(OnePasswordLoginMethod.Credentials);
		}

		/// <summary>
		/// Writes default values straight into the settings object, without touching the view's
		/// properties.
		/// </summary>
		protected override void ClearSettings(DataSourceUserSettings userSettings)
		{
			userSettings.OnePasswordUsername = string.Empty;
			userSettings.OnePasswordPassword = string.Empty;
			userSettings.OnePasswordSecretKey = string.Empty;
			userSettings.OnePasswordKeepPasswordInMemory = false;
			userSettings.OnePasswordServiceAccountToken = string.Empty;
			userSettings.OnePasswordLoginMethod = OnePasswordLoginMethod.Credentials;
		}

		/// <summary>
		/// Goes through the setters so the bound controls refresh. The method is set last, through
		/// SelectLoginMethod, which also updates row visibility when the rows exist.
		/// </summary>
		protected override void LoadSettings(DataSourceUserSettings userSettings)
		{
			Username = userSettings.OnePasswordUsername;
			Password = userSettings.OnePasswordPassword;
			SecretKey = userSettings.OnePasswordSecretKey;
			KeepInMemory = userSettings.OnePasswordKeepPasswordInMemory;
			ConnectionToken = userSettings.OnePasswordServiceAccountToken;

			SelectLoginMethod(userSettings.OnePasswordLoginMethod);
		}

		/// <summary>
		/// The save location is read from the shared DataSourceManager.UserSettings, not from the
		/// settings object passed to LoadSettings.
		/// </summary>
		protected override MyAccountSettingsSaveLocation LoadSettingsGeneral()
		{
			return DataSourceManager.UserSettings.OnePasswordSaveLocation;
		}


		protected override void SaveSettings(DataSourceUserSettings userSettings)
		{
			// Every field is stored whatever the method, so switching methods does not erase
			// credentials or the token.
			userSettings.OnePasswordUsername = Username;
			userSettings.OnePasswordPassword = Password;
			userSettings.OnePasswordSecretKey = SecretKey;
			userSettings.OnePasswordKeepPasswordInMemory = KeepInMemory;
			userSettings.OnePasswordServiceAccountToken = ConnectionToken;
			// The backing field is used because it holds the enum value directly.
			userSettings.OnePasswordLoginMethod = selectedLoginMethod;
		}

		protected override void SaveSettingsGeneral()
		{
			// Stores saveLocation, which the base class holds, back in the shared user settings.
			DataSourceManager.UserSettings.OnePasswordSaveLocation = saveLocation;
		}

		/// <summary>
		/// Credentials shows the email, secret key, password and keep-in-memory rows and hides the
		/// token row. Any other method shows only the token row. The early return avoids null rows
		/// before the UI is built.
		/// </summary>
		void ChangeConnectionLogin()
		{
			if (rowEmail is null || rowSecretKey is null || rowPassword is null || rowKeepInMemory is null || rowConnectionToken is null)
			{
				return;
			}

			bool useCredentials = selectedLoginMethod == OnePasswordLoginMethod.Credentials;

			rowEmail.Visible = useCredentials;
			rowSecretKey.Visible = useCredentials;
			rowPassword.Visible = useCredentials;
			rowKeepInMemory.Visible = useCredentials;
			rowConnectionToken.Visible = !useCredentials;

			// Row visibility has changed, so the minimum view height is recalculated.
			SetMinimumViewHeight();
		}

		/// <summary>
		/// This is the single place the method changes. It notifies observers of
		/// selectedLoginMethod first, then updates the rows.
		/// </summary>
		void SelectLoginMethod(OnePasswordLoginMethod loginMethod)
		{
			WillChangeValue("selectedLoginMethod");
			selectedLoginMethod = loginMethod;
			DidChangeValue("selectedLoginMethod");

			ChangeConnectionLogin();
		}
	}
}
