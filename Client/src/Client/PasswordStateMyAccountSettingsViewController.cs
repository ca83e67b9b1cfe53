/*
 * Edits the Passwordstate account credentials in one of three modes: credentials taken from an
 * existing entry, typed-in username, domain and password, or none. A mode popup and a
 * credential-entry popup are bound to lazily built arrays, and a button opens a browser that can
 * replace the selected entry. A key-value observer on selectedCredentialsMode, registered once the
 * rows exist, shows the rows that fit the mode. SaveSettings writes only the fields that belong to
 * the chosen mode and blanks the rest, and Release detaches the browse button handler.
 */
using System;
using System.Linq;
using AppKit;
using Colors = Daldevel.MacOS.Colors;
using Constants = Daldevel.MacOS.Constants;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Core.File;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Models;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.UIGrid;
using Foundation;
using ObjCRuntime;
using Utils;

namespace Client
{
	public partial class PasswordStateMyAccountSettingsViewController : BaseMyAccountSettingsViewController
	{
		/// <summary>
		/// Wraps a Connection as an NSObject so the popup can show its "text" value and
		/// SaveSettings can read its Id. The Id is the connection's ID converted to a string.
		/// </summary>
		class PopUpCredentials : NSObject
		{
			public PopUpCredentials(Connection connection)
			{
				text = connection.Name;
				Id = connection.ID.ToString();
			}

			public string Id { get; private set; }

			string text;
			[Export("text")]
			public string Text
			{
				get
				{
					return text;
				}
				set
				{
					WillChangeValue("text");
					text = value;
					DidChangeValue("text");
				}
			}
		}

		/// <summary>
		/// Built on first read from the current UI engine's entries and reused until the setter
		/// replaces it.
		/// </summary>
		NSArray availableCredentials;
		NSArray availableCredentialsModes;
		UIButtonCell butCredentials;
		CredentialMode credentialMode;
		/// <summary>
		/// Holds the entries the popup list was built from. It is filled the first time
		/// AvailableCredentials is read.
		/// </summary>
		Connection[] credentialsArray;
		UIRow credentialsRow;
		string domain;
		UIRow domainRow;
		string password;
		UIRow passwordRow;
		/// <summary>
		/// Set by the popup binding or by the browse button, and read by SaveSettings in
		/// connection-node mode.
		/// </summary>
		PopUpCredentials selectedPopUpCredential;
		string userName;
		UIRow usernameRow;

		#region Constructor

		public PasswordStateMyAccountSettingsViewController(NativeHandle handle): base(handle)
		{
			
		}

		[Export("initWithCoder:")]
		public PasswordStateMyAccountSettingsViewController(NSCoder coder) : base(coder)
		{
			
		}

		public PasswordStateMyAccountSettingsViewController(ConnectionEngine engine) : base(engine)
		{

		}

		#endregion

		protected override MyAccountSettingsType MyAccountSettingsType { get => MyAccountSettingsType.PasswordState; }

		#region Properties
		[Export("availableCredentials")]
		NSArray AvailableCredentials
		{
			get
			{
				if (availableCredentials == null)
				{
					// Wraps each credential entry in the same order it is listed. If there are no
					// entries, the result is an empty array.
					credentialsArray = EngineCurrencyManager.CurrentUIEngine.CredentialsAndCredentialDataEntries;

					var credentialEntries = new System.Collections.Generic.List<PopUpCredentials>();
					foreach (var entry in credentialsArray)
					{
						credentialEntries.Add(new PopUpCredentials(entry));
					}

					availableCredentials = NSArray.FromNSObjects(credentialEntries.ToArray());
				}

				return availableCredentials;
			}
			set
			{
				WillChangeValue("availableCredentials");
				availableCredentials = value;
				DidChangeValue("availableCredentials");
			}
		}

		[Export("availableCredentialsModes")]
		NSArray AvailableCredentialsModes
		{
			get
			{
				if (availableCredentialsModes == null)
				{
					// Only these three modes are offered, and the popup lists them in this order.
					CredentialMode[] values = {
						CredentialMode.UseConnectionNodeCredentials,
						CredentialMode.UsePasswordstateCredentials,
						CredentialMode.NoCredentials
					};
					availableCredentialsModes = UIHelper.GetEnumValuesIncluded(values, null);
				}

				return availableCredentialsModes;
			}
		}

		[Export("domain")]
		string Domain
		{
			get
			{
				return domain;
			}
			set
			{
				WillChangeValue("domain");
				domain = value;
				DidChangeValue("domain");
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

		/// <summary>
		/// This property is fed by the popup and reads back the matching entry of the available
		/// modes. A null value, or one that is not a defined CredentialMode, becomes NoCredentials.
		/// The KVO notifications on this key are what trigger SelectedCredentialModeChanged through
		/// the observer registered at the end of AddAccountSpecificRowsToBox.
		/// </summary>
		[Export("selectedCredentialsMode")]
		EnumValueModel SelectedCredentialsMode
		{
			get
			{
				// Compares each item's integer Value with the current mode and returns the
				// matching item, or null if none matches.
				for (nuint i = 0; i < AvailableCredentialsModes.Count; i++)
				{
					var item = AvailableCredentialsModes.GetItem<EnumValueModel>(i);
					if (item != null && item.Value == (int)credentialMode)
					{
						return item;
					}
				}
				return null;
			}
			set
			{
				// Unlike the OnePassword view, the setter does not refresh rows directly. The
				// will/did pair around the assignment is what fires the observer that calls
				// SelectedCredentialModeChanged.
				WillChangeValue("selectedCredentialsMode");

				if (value == null || !Enum.IsDefined(typeof(CredentialMode), value.Value))
				{
					// A null or undefined value falls back to NoCredentials, which hides every
					// credential row.
					credentialMode = CredentialMode.NoCredentials;
				}
				else
				{
					credentialMode = (CredentialMode)value.Value;
				}

				DidChangeValue("selectedCredentialsMode");
			}
		}

		/// <summary>
		/// This property has only a setter. Both the popup binding and butCredentials_Activated
		/// write through it, so observers are notified either way.
		/// </summary>
		[Export("selectedPopUpCredential")]
		PopUpCredentials SelectedPopUpCredential
		{
			set
			{
				WillChangeValue("selectedPopUpCredential");

				selectedPopUpCredential = value;

				DidChangeValue("selectedPopUpCredential");
			}
		}

		[Export("userName")]
		string UserName
		{
			get
			{
				return userName;
			}
			set
			{
				WillChangeValue("userName");
				userName = value;
				DidChangeValue("userName");
			}
		}
		#endregion

		/// <summary>
		/// If the base release fails, it returns false and the handler stays attached. Otherwise it
		/// unhooks the browse button handler added in AddAccountSpecificRowsToBox, which must have
		/// run first.
		/// </summary>
		public override bool Release()
		{
			if(!base.Release())
			{
				return false;
			}

			butCredentials.NativeButton.Activated -= butCredentials_Activated;
			return true;
		}

		protected override void AddAccountSpecificRowsToBox(UIBox box)
		{
			BindingOptions bindingOptions = new BindingOptions()
			{
				ContinuouslyUpdatesValue = true
			};

			#region Credentials Mode
			UIPopUpButtonCell modeCell = new UIPopUpButtonCell(250);

			modeCell.NativeButton.Bind("content", this, "self.availableCredentialsModes", null);
			modeCell.NativeButton.Bind("contentValues", this, "self.availableCredentialsModes.text", null);
			modeCell.NativeButton.Bind("selectedObject", this, "self.selectedCredentialsMode", null);

			box.CreateStandardRow(new UIGrid.UICell[] {
				new UIGrid.UILabelCell(UIResources.lblCredentials, 150, true),
				modeCell
			});
			#endregion

			#region Credentials Collection
			UIPopUpButtonCell popUpCell = new UIPopUpButtonCell(250);
			popUpCell.NativeButton.Bind("content", this, "self.availableCredentials", null);
			popUpCell.NativeButton.Bind("contentValues", this, "self.availableCredentials.text", null);
			popUpCell.NativeButton.Bind("selectedObject", this, "self.selectedPopUpCredential", null);
			((UICell)popUpCell).RightPadding = 1;

			// The Activated handler attached here is removed in Release.
			butCredentials = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate));
			butCredentials.NativeButton.Activated += butCredentials_Activated;
			credentialsRow = box.CreateStandardRow(new UIGrid.UICell[] {
				new UIGrid.UISpaceCell(150),
				popUpCell,
				butCredentials
			});
			#endregion

			#region UserName
			UITextFieldCell usernameCell = new UITextFieldCell(250);
			usernameCell.NativeTextField.Bind("value", this, "userName", bindingOptions);
			usernameRow = box.CreateStandardRow(new UIGrid.UICell[] {
				new UIGrid.UILabelCell(UIResources.lblUserName, 150, true),
				usernameCell
			});
			#endregion

			#region Domain
			UITextFieldCell domainCell = new UITextFieldCell(250);
			domainCell.NativeTextField.Bind("value", this, "domain", bindingOptions);
			domainRow = box.CreateStandardRow(new UIGrid.UICell[] {
				new UIGrid.UILabelCell(UIResources.lblDomain, 150, true),
				domainCell
			});

			#endregion

			#region Password
			UIPasswordViewCell passwordCell = new UIPasswordViewCell(Engine, 250);
			passwordCell.NativePasswordView.TextField.Bind("value", this, "password", bindingOptions);
			passwordCell.NativePasswordView.ShowToggleButton = true;
			passwordCell.NativePasswordView.ShowOptionButton = false;
			passwordRow = box.CreateStandardRow(new UIGrid.UICell[] {
				new UIGrid.UILabelCell(UIResources.lblPassword, 150, true),
				passwordCell
			});
			#endregion

			// The Initial option runs SelectedCredentialModeChanged immediately, so the new rows
			// match the current mode right away. It is registered last because the callback uses
			// all four row fields.
			ObservingHandler.StartObserving(this, "self.selectedCredentialsMode", NSKeyValueObservingOptions.Initial, SelectedCredentialModeChanged);
		}

		/// <summary>
		/// Writes defaults straight into the settings object: no credentials and empty strings for
		/// every stored field.
		/// </summary>
		protected override void ClearSettings(DataSourceUserSettings userSettings)
		{
			userSettings.PasswordstateCredentialMode = CredentialMode.NoCredentials;
			userSettings.PasswordstateUsername = string.Empty;
			userSettings.PasswordstateDomain = string.Empty;
			userSettings.PasswordstatePassword = string.Empty;
			userSettings.PasswordstateCredentialID = string.Empty;
		}

		protected override MyAccountSettingsSaveLocation LoadSettingsGeneral()
		{
			return DataSourceManager.UserSettings.PasswordstateSaveLocation;
		}

		protected override void SaveSettings(DataSourceUserSettings userSettings)
		{
			// Only the fields for the chosen mode keep values. For example, in
			// UsePasswordstateCredentials mode the username, domain and password are saved and the
			// credential ID is cleared. In connection-node mode the selected entry's Id is saved,
			// or an empty string if none is selected.
			userSettings.PasswordstateCredentialMode = credentialMode;
			switch (userSettings.PasswordstateCredentialMode)
			{
				case CredentialMode.NoCredentials:
					userSettings.PasswordstateUsername = string.Empty;
					userSettings.PasswordstateDomain = string.Empty;
					userSettings.PasswordstatePassword = string.Empty;
					userSettings.PasswordstateCredentialID = string.Empty;
					break;

				case CredentialMode.UsePasswordstateCredentials:
					userSettings.PasswordstateUsername = UserName;
					userSettings.PasswordstateDomain = Domain;
					userSettings.PasswordstatePassword = Password;
					userSettings.PasswordstateCredentialID = string.Empty;
					break;

				case CredentialMode.UseConnectionNodeCredentials:
					userSettings.PasswordstateCredentialID = selectedPopUpCredential?.Id ?? string.Empty;
					userSettings.PasswordstateUsername = string.Empty;
					userSettings.PasswordstateDomain = string.Empty;
					userSettings.PasswordstatePassword = string.Empty;
					break;
			}
		}

		protected override void SaveSettingsGeneral()
		{
			DataSourceManager.UserSettings.PasswordstateSaveLocation = saveLocation;
		}

		/// <summary>
		/// Opens the credential browser for this engine. A non-null result becomes the selection,
		/// and a null result leaves the current selection unchanged.
		/// </summary>
		void butCredentials_Activated(object sender, EventArgs e)
		{
			Connection connection = ActionManager.BrowseCredentials(Engine);
			if (connection != null)
			{
				SelectedPopUpCredential = new PopUpCredentials(connection);
			}
		}

		/// <summary>
		/// NoCredentials hides all four rows. Connection-node mode shows only the entry popup row,
		/// and Passwordstate mode shows the username, domain and password rows. The minimum height
		/// is then recalculated for the new set of visible rows.
		/// </summary>
		void SelectedCredentialModeChanged()
		{
			switch(credentialMode)
			{
				case CredentialMode.NoCredentials:
					credentialsRow.Visible = false;
					usernameRow.Visible = false;
					domainRow.Visible = false;
					passwordRow.Visible = false;
					break;

				case CredentialMode.UseConnectionNodeCredentials:
					credentialsRow.Visible = true;
					usernameRow.Visible = false;
					domainRow.Visible = false;
					passwordRow.Visible = false;
					break;

				case CredentialMode.UsePasswordstateCredentials:
					credentialsRow.Visible = false;
					usernameRow.Visible = true;
					domainRow.Visible = true;
					passwordRow.Visible = true;
					break;
			}
			SetMinimumViewHeight();
		}
	}
}
