/*
 * Edits one password-list entry in a modal dialog. The constructor copies the item's fields into
 * the widgets, its custom values into a three-column list store, and its roles into a second
 * store, while the OTP advanced settings and recovery codes stay in fields. One popover serves to
 * add, edit and view custom values, and editingCustomValue decides whether its OK replaces the
 * selected row or appends a new one. Nothing is written back to PasswordListItem until OnOk, which
 * copies every widget, field and store into it, responds Ok and hides the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Client.Sdk.Helpers;
using Client.Utils;
using Client.ViewModels;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

using Client.Helpers;

using Daldevel.RemoteDesktopManager.Services;

using DateTime = System.DateTime;

using Client.Views.Controls;

namespace Client.Windows
{
	public class PasswordListItemWindow : BaseModalDialog, ITouchPasswordList
	{
		/// <summary>
		/// Index of the roles page in nbEditMenu. The private constructor hides that page when the
		/// data source lacks role or password-list role support.
		/// </summary>
		const int NOTEBOOK_PAGE_ROLES = 3;

		[UI]
		readonly Button butOk;

		[UI]
		readonly Notebook nbEditMenu;

		[UI]
		readonly Entry txtCustomValueName;

		[UI]
		readonly CheckButton chkMaskInformation;

		[UI]
		readonly Entry txtPopName;

		[UI]
		readonly Entry txtPopHost;

		[UI]
		readonly Entry txtPopUsername;

		[UI]
		readonly Entry txtPopDomain;

		[UI]
		readonly CheckButton chkPopExpire;

		[UI]
		readonly Button butOkCustomValue;

		[UI]
		readonly SpinButton sbPopSortPriority;

		[UI]
		readonly TreeView tvCustomValue;

		[UI]
		readonly Calendar calPopExpireDate;

		[UI]
		readonly TextView txtPopDescription;

		[UI]
		readonly Button butAdd;

		[UI]
		readonly Button butEdit;

		[UI]
		readonly Button butDelete;

		[UI]
		readonly Button butView;

		[UI]
		readonly Button butCopyToClipboard;

		[UI]
		readonly TreeView tvRoles;

		[UI]
		readonly ListStore storeRoles;

		[UI]
		readonly ListStore storeCustomValues;

		[UI]
		readonly Popover popCustomValue;

		[UI]
		readonly Entry txtQRCodeAccount;

		[UI]
		readonly Entry txtQRCodeApplication;

		/// <summary>
		/// These four entries are not autoconnected. The private constructor builds them from raw
		/// builder objects, so they are only usable after that constructor has run.
		/// </summary>
		readonly PasswordEntry txtCustomValueValue;
		readonly PasswordVisibilityButton butCustomValueSensitivity;
		readonly PasswordEntry txtPopPassword;
		readonly PasswordEntry txtKey;

		/// <summary>
		/// Working copies of the item's OTP settings. Only the advanced-OTP and recovery-code
		/// dialogs change them, and OnOk copies them back to the item.
		/// </summary>
		int otpTimeStep;
		OTPCodeSize otpCodeSize;
		OTPHashAlgorithm otpHashAlgorithm;
		RecoveryCodeItem[] otpRecoveryCodes;
		/// <summary>
		/// True from OnEditCustomValue until OnAddCustomValueToList finishes. It makes the
		/// popover's OK overwrite the selected row instead of appending, and the finally block
		/// there always clears it.
		/// </summary>
		bool editingCustomValue;

		/// <summary>
		/// Chaining to the private constructor first ensures every widget exists before the fields
		/// are filled. A null item becomes a new PasswordListItem, so OnOk then fills a fresh
		/// object that the caller can read back.
		/// </summary>
		public PasswordListItemWindow(
			ConnectionEngine engine,
			Connection connection,
			PasswordListItem item = null) :
			this(engine, connection, builder: BuilderHelper.CreateBuilder())
		{
			PasswordListItem = item ?? new PasswordListItem();

			// OK! Alors on continue la configuration du PasswordListItem
			txtPopName.Text = PasswordListItem.Name ?? string.Empty;
			txtPopHost.Text = PasswordListItem.Host ?? string.Empty;
			txtPopUsername.Text = PasswordListItem.User ?? string.Empty;
			txtPopDomain.Text = PasswordListItem.Domain ?? string.Empty;
			txtPopPassword.Password = PasswordListItem.Password ?? string.Empty;
			txtPopDescription.Buffer.Text = PasswordListItem.Description ?? string.Empty;
			chkPopExpire.Active = PasswordListItem.Expire;
			calPopExpireDate.Date = PasswordListItem.ExpirationDateTime ?? DateTime.Today;
			sbPopSortPriority.Value = PasswordListItem.SortPriority;
			// Same rule as OnToggleOkButton: OK stays disabled while the username is empty, for
			// example when a new item is opened.
			butOk.Sensitive = !string.IsNullOrEmpty(txtPopUsername?.Text);

			txtKey.Password = PasswordListItem.OTPKey ?? string.Empty;
			txtQRCodeAccount.Text = PasswordListItem.OTPQRCodeAccountName ?? string.Empty;
			txtQRCodeApplication.Text = PasswordListItem.OTPQRCodeApplicationName ?? string.Empty;
			otpTimeStep = PasswordListItem.OTPTimeStep;
			otpCodeSize = PasswordListItem.OTPCodeSize;
			otpHashAlgorithm = PasswordListItem.OTPHashAlgorithm;
			otpRecoveryCodes = PasswordListItem.OTPRecoveryCodes;

			if (PasswordListItem.CustomProperties != null)
			{
				foreach (var custumProperty in PasswordListItem.CustomProperties)
				{
					// Row layout is name, display text and the value object. For protected values
					// the display column holds asterisks, so the real value lives only in the
					// object in column 2.
					storeCustomValues.AppendValues(
						custumProperty.Name,
						custumProperty.IsProtected ? "********" : custumProperty.Value,
						custumProperty);
				}
			}

			// The Roles setter turns each stored role into a display name and rebuilds storeRoles.
			Roles = PasswordListItem.Roles;

			// Calling the handlers with a null sender sets the initial custom-value button states
			// and the calendar sensitivity to match the loaded item.
			OnCustomFieldChange(null, EventArgs.Empty);
			OnExpireToggle(null, EventArgs.Empty);
		}

		/// <summary>
		/// Autoconnect must run before anything touches a [UI] field. TouchConnection is set before
		/// the password entries are built, and each entry also receives the connection.
		/// </summary>
		PasswordListItemWindow(ConnectionEngine engine, Connection connection, Builder builder) :
			base(engine, builder.GetRawOwnedObject(nameof(PasswordListItemWindow)))
		{
			builder.Autoconnect(this);

			BuilderHelper.Translate(this);
			BuilderHelper.Translate(popCustomValue);

			TouchConnection = connection;
			txtPopPassword = new PasswordEntry(
				builder.GetRawOwnedObject(nameof(txtPopPassword)),
				new PasswordbuttonBox(
					builder.GetRawOwnedObject("boxPasswordButtons"),
					builder.GetRawOwnedObject("butRevealPassword"),
					builder.GetRawOwnedObject("butPasswordGenerator")))
			{
				TouchConnection = connection,
			};

			txtKey = new PasswordEntry(
				builder.GetRawOwnedObject(nameof(txtKey)),
				new PasswordVisibilityButton(builder.GetRawOwnedObject("butKeyReveal")))
			{
				TouchConnection = connection,
			};

			// The reveal button is captured in butCustomValueSensitivity at the same time it is
			// handed to the entry. This lets SetPopOverCustomValueControls show or hide it per
			// value.
			txtCustomValueValue = new(builder.GetRawOwnedObject(nameof(txtCustomValueValue)), butCustomValueSensitivity = new(builder.GetRawOwnedObject(nameof(butCustomValueSensitivity))))
			{
				TouchConnection = connection,
			};

			// we hide the page of the notebook if the datasource don't support the role at all
			nbEditMenu.GetNthPage((int)NOTEBOOK_PAGE_ROLES).Visible = ConnectionManager.DataSource.Security.IsRoleSupported && ConnectionManager.DataSource.Security.IsPasswordListRoleSupported;
		}

		public PasswordListItem PasswordListItem { get; set; }

		#region ITouchConnection implementation

		public Connection TouchConnection { get; set; }

		#endregion ITouchConnection implementation

		#region ITouchPasswordList implementation

		public PasswordListItem TouchPasswordListItem => this.PasswordListItem;

		IConnectionEngine ITouchConnection.Engine => this.Engine;

		#endregion ITouchPasswordList implementation

		/// <summary>
		/// Backing field for ReadOnly. UpdateReadOnly and the custom-value handlers read it each
		/// time they run.
		/// </summary>
		bool readOnly;
		/// <summary>
		/// The setter toggles the item's fields, OTP key, expiry and sort priority included.
		/// Custom-value buttons follow ReadOnly the next time OnCustomFieldChange runs.
		/// </summary>
		public bool ReadOnly
		{
			get => this.readOnly;
			set
			{
				this.readOnly = value;

				this.UpdateReadOnly();
			}
		}

		/// <summary>
		/// Columns of storeRoles: 0 is the text shown to the user and 1 is the role as stored on
		/// the item.
		/// </summary>
		const int MODEL_ROLES_NAME = 0;
		const int MODEL_ROLES_ROLE = 1;

		/// <summary>
		/// Returns null when nothing is selected or the selected row holds no
		/// PasswordListCustomValue.
		/// </summary>
		PasswordListCustomValue CurrentCustomValue
		{
			get
			{
				if (!this.tvCustomValue.Selection.GetSelected(out TreeIter i))
				{
					return null;
				}

				return this.storeCustomValues.GetValue(i, MODEL_CUSTOM_VALUE_PASSWORDLISTITEM_COLUMN_ID) as PasswordListCustomValue;
			}
		}

		/// <summary>
		/// The getter collects column 1 in row order and skips empty entries. Returning false from
		/// the Foreach callback keeps the walk going over every row. The setter asks
		/// FormatRolesForUI for a display name. If none comes back, the role itself is shown and
		/// column 1 holds the first element of FormatRolesForStorage for that role.
		/// </summary>
		string[] Roles
		{
			get
			{
				var roles = new List<string>();
				this.storeRoles.Foreach((model, path, iter) =>
				{
					var role = model.GetValue(iter, MODEL_ROLES_ROLE) as string;
					if (string.IsNullOrEmpty(role))
						return false;

					roles.Add(role);
					return false;
				});

				return roles.ToArray();
			}
			set
			{
				this.storeRoles.Clear();
				foreach (var role in value)
				{
					var displayNames = ConnectionManager.DataSource.Context.Role.FormatRolesForUI(new[] { role });
					if (displayNames.Length == 0)
					{
						this.storeRoles.AppendValues(role, ConnectionManager.DataSource.Context.Role.FormatRolesForStorage(new[] { role })[0]);
						continue;
					}

					this.storeRoles.AppendValues(displayNames[0], role);
				}
			}
		}



		/// <summary>
		/// Gathers the column-2 objects in row order, skipping rows that do not hold a
		/// PasswordListCustomValue. OnOk stores this array as the item's custom properties, and the
		/// duplicate-name check reads it as well.
		/// </summary>
		PasswordListCustomValue[] CustomValues
		{
			get
			{
				List<PasswordListCustomValue> values = new List<PasswordListCustomValue>();
				this.storeCustomValues.Foreach((model, _, treeIter) =>
				{
					PasswordListCustomValue value = model.GetValue(treeIter, MODEL_CUSTOM_VALUE_PASSWORDLISTITEM_COLUMN_ID) as PasswordListCustomValue;
					if (value != null)
					{
						values.Add(value);
					}
					return false;
				});

				return values.ToArray();
			}
		}

		/// <summary>
		/// The calendar is enabled only when expiry is checked and the dialog is editable. This is
		/// the same condition OnExpireToggle applies without the read-only part.
		/// </summary>
		void UpdateReadOnly()
		{
			this.txtPopName.IsEditable = !this.readOnly;
			this.txtPopHost.IsEditable = !this.readOnly;

			this.txtPopUsername.IsEditable = !this.ReadOnly;
			this.txtPopDomain.IsEditable = !this.ReadOnly;
			this.txtPopDescription.Editable = !this.ReadOnly;
			this.txtPopPassword.IsEditable = !this.ReadOnly;
			this.txtKey.IsEditable = !this.ReadOnly;
			this.chkPopExpire.Sensitive = !this.ReadOnly;
			this.calPopExpireDate.Sensitive = this.chkPopExpire.Active && !this.ReadOnly;
			this.sbPopSortPriority.Sensitive = !this.ReadOnly;
		}

		/// <summary>
		/// Runs on selection changes and once from the constructor. Delete and edit need both a
		/// selection and editing rights, View is shown only in read-only mode, and Copy is shown
		/// only when the selected value is unprotected or the role may view sensitive information.
		/// The OTP key's reveal depends on CanViewPassword for the connection.
		/// </summary>
		void OnCustomFieldChange(object sender, EventArgs args)
		{
			var passwordListCustomValue = this.CurrentCustomValue;
			this.butAdd.Sensitive = !this.ReadOnly;
			this.butDelete.Sensitive = passwordListCustomValue != null && !this.ReadOnly;
			this.butEdit.Sensitive = passwordListCustomValue != null && !this.ReadOnly;
			this.butView.Sensitive = passwordListCustomValue != null;
			this.butView.Visible = this.ReadOnly;
			this.butCopyToClipboard.Sensitive = passwordListCustomValue != null;
			this.butCopyToClipboard.Visible = passwordListCustomValue != null && (!passwordListCustomValue.IsProtected || this.Engine.Role.CanViewSensitiveInformation(this.TouchConnection));

			this.txtKey.CanRevealPassword = this.TouchConnection != null && this.Engine.Security.CanViewPassword(this.TouchConnection, false, false);
		}

		/// <summary>
		/// Removes the selected row only when it holds a custom value. The item itself changes only
		/// when OnOk copies the store.
		/// </summary>
		void OnDeleteCustomValue(object sender, EventArgs args)
		{
			if (!this.tvCustomValue.Selection.GetSelected(out TreeIter i))
			{
				return;
			}

			var passwordListCustomValue = this.storeCustomValues.GetValue(i, MODEL_CUSTOM_VALUE_PASSWORDLISTITEM_COLUMN_ID) as PasswordListCustomValue;
			if (passwordListCustomValue == null)
			{
				return;
			}

			this.storeCustomValues.Remove(ref i);
		}
		/// <summary>
		/// The popover is anchored to the clicked widget. The editing flag is cleared so that its
		/// OK appends a new row, and the controls start from a blank value.
		/// </summary>
		void OnAddCustomValue(object sender, EventArgs args)
		{
			if (this.ReadOnly)
			{
				return;
			}

			this.popCustomValue.RelativeTo = sender as Widget;
			this.editingCustomValue = false;
			SetPopOverCustomValueControls();
			this.popCustomValue.Popup();
		}

		/// <summary>
		/// Columns of storeCustomValues: 0 is the name, 1 is the display text (asterisks when
		/// protected) and 2 is the PasswordListCustomValue object.
		/// </summary>
		const int MODEL_CUSTOM_VALUE_NAME_COLUMN_ID = 0;
		const int MODEL_CUSTOM_VALUE_VALUE_COLUMN_ID = 1;
		const int MODEL_CUSTOM_VALUE_PASSWORDLISTITEM_COLUMN_ID = 2;
		/// <summary>
		/// Fills the popover from the selected row's object and sets the flag, so
		/// OnAddCustomValueToList overwrites that row instead of appending.
		/// </summary>
		void OnEditCustomValue(object sender, EventArgs args)
		{
			if (this.ReadOnly)
			{
				return;
			}

			if (!this.tvCustomValue.Selection.GetSelected(out TreeIter i))
			{
				return;
			}

			this.popCustomValue.RelativeTo = sender as Widget;

			this.editingCustomValue = true;
			var passwordListItem = (PasswordListCustomValue)this.storeCustomValues.GetValue(i, MODEL_CUSTOM_VALUE_PASSWORDLISTITEM_COLUMN_ID);
			SetPopOverCustomValueControls(passwordListItem);
			this.popCustomValue.Popup();
		}

		/// <summary>
		/// Handles the popover's OK for both adding and editing. The finally block clears the
		/// editing flag and hides the popover on every path, including the early returns after a
		/// validation message.
		/// </summary>
		void OnAddCustomValueToList(object sender, EventArgs args)
		{
			try
			{
				if (this.ReadOnly)
				{
					return;
				}

				var customValues = this.CustomValues.ToList();

				var passwordListItem = new PasswordListCustomValue();
				if (this.editingCustomValue)
				{
					// A new object replaces the row's object, and the edited row is left out of
					// the name check below.
					customValues.Remove(this.CurrentCustomValue);
				}

				// Names are compared case-insensitively. For example, with a row named "Pin",
				// entering "PIN" is rejected. Because the edited row was removed from the list
				// above, an edit may keep its own name.
				foreach (var customProperty in customValues)
				{
					if (this.txtCustomValueName.Text.Equals(customProperty.Name, StringComparison.OrdinalIgnoreCase))
					{
						UIManager.ShowValidationMessage(MsgResources.ThisNameAlreadyExists);
						return;
					}
				}

				// Both a name and a value are required. An empty value is rejected even when the
				// value is masked.
				if (string.IsNullOrEmpty(this.txtCustomValueName.Text) || string.IsNullOrEmpty(this.txtCustomValueValue.Password))
				{
					UIManager.ShowValidationMessage(MsgResources.PleaseEnterTheNameAndValue);
					return;
				}

				passwordListItem.Name = this.txtCustomValueName.Text;
				passwordListItem.Value = this.txtCustomValueValue.Password;
				passwordListItem.IsProtected = this.chkMaskInformation.Active;

				// All three columns are overwritten, so the row now holds the new object and the
				// correct masked or plain text. If the selection was lost meanwhile, nothing is
				// changed.
				if (this.editingCustomValue)
				{
					if (!this.tvCustomValue.Selection.GetSelected(out TreeIter editingIter))
					{
						return;
					}

					this.storeCustomValues.SetValue(editingIter, MODEL_CUSTOM_VALUE_NAME_COLUMN_ID, passwordListItem.Name);
					this.storeCustomValues.SetValue(editingIter, MODEL_CUSTOM_VALUE_VALUE_COLUMN_ID, passwordListItem.IsProtected ? "********" : passwordListItem.Value);
					this.storeCustomValues.SetValue(editingIter, MODEL_CUSTOM_VALUE_PASSWORDLISTITEM_COLUMN_ID, passwordListItem);
				}
				else
				{
					this.storeCustomValues.AppendValues(passwordListItem.Name, passwordListItem.IsProtected ? "********" : passwordListItem.Value, passwordListItem);
				}
			}
			finally
			{
				this.editingCustomValue = false;
				this.popCustomValue.Hide();
			}
		}

		void OnExpireToggle(object sender, EventArgs args)
		{
			this.calPopExpireDate.Sensitive = chkPopExpire.Active;
		}

		void OnCancelCustomValue(object sender, EventArgs args)
		{
			this.popCustomValue.Hide();
		}

		/// <summary>
		/// Clears the popover between uses. The mask handler is detached while Active is reset, so
		/// the reset does not run the reveal logic in OnMaskCustomInformation.
		/// </summary>
		void OnPopCustomHide(object sender, EventArgs args)
		{
			this.txtCustomValueName.Text = string.Empty;
			this.chkMaskInformation.Activated -= OnMaskCustomInformation;
			this.chkMaskInformation.Active = false;
			this.chkMaskInformation.Activated += OnMaskCustomInformation;
			this.txtCustomValueValue.Password = string.Empty;
			this.txtCustomValueValue.ForceReveal(false);
		}

		/// <summary>
		/// Checking the box masks the value and clearing it reveals it. This happens only when the
		/// entry allows reveal and the role may view sensitive information; otherwise the current
		/// reveal state is left alone.
		/// </summary>
		void OnMaskCustomInformation(object sender, EventArgs args)
		{
			if (this.ReadOnly)
			{
				return;
			}

			if (!this.txtCustomValueValue.CanRevealPassword ||
				!this.Engine.Role.CanViewSensitiveInformation(this.TouchConnection))
				return;

			this.txtCustomValueValue.ForceReveal(!this.chkMaskInformation.Active);
		}

		/// <summary>
		/// A null argument shows a blank new value. For hub data sources the mask box is forced on
		/// and made insensitive, so every value entered there is saved as protected. The value
		/// starts revealed unless it is protected.
		/// </summary>
		void SetPopOverCustomValueControls(PasswordListCustomValue passwordListItem = null)
		{
			if (passwordListItem == null)
			{
				passwordListItem = new PasswordListCustomValue();
			}

			var canViewValue = this.Engine.Role.CanViewSensitiveInformation(this.TouchConnection);

			this.txtCustomValueName.Text = passwordListItem.Name;
			this.txtCustomValueName.IsEditable = !this.ReadOnly;

			var datasource = this.Engine.DataSource;
			this.chkMaskInformation.Activated -= OnMaskCustomInformation;
			this.chkMaskInformation.Active = passwordListItem.IsProtected || datasource.IsHub || datasource.IsHubPersonal;
			this.chkMaskInformation.Activated += OnMaskCustomInformation;
			this.chkMaskInformation.Visible = !this.ReadOnly && canViewValue;

			//can't hide sensitive information in hub connection
			this.chkMaskInformation.Sensitive = !datasource.IsHub && !datasource.IsHubPersonal;

			this.txtCustomValueValue.Password = passwordListItem.Value;
			this.txtCustomValueValue.IsEditable = !this.ReadOnly;
			this.txtCustomValueValue.CanRevealPassword = canViewValue;
			this.txtCustomValueValue.ForceReveal(!passwordListItem.IsProtected);

			// why visible and not sensitive? Because sensitive is used for copy password, which will disable it for a readonly connection, which is not what we want .. sorry
			this.butCustomValueSensitivity.Visible = passwordListItem.IsProtected && canViewValue;

			this.butOkCustomValue.Visible = !this.ReadOnly;
			// Matches OnToggleOkCustomValueButton, so an add starts with OK disabled until both
			// fields are filled.
			this.butOkCustomValue.Sensitive = !string.IsNullOrEmpty(this.txtCustomValueName.Text) && !string.IsNullOrEmpty(this.txtCustomValueValue.Password);
		}

		/// <summary>
		/// The browser starts with the current roles selected. The store is rebuilt through the
		/// Roles setter only when the dialog returns Ok.
		/// </summary>
		void OnButRolesOrUsers(object sender, EventArgs e)
		{
			using (var dialog = new SecurityRoleBrowserWindow(Engine))
			{
				dialog.LoadUserRolesToSelection(Roles);

				if ((ResponseType)dialog.Run() != ResponseType.Ok)
				{
					return;
				}

				this.Roles = dialog.Roles;
			}
		}

		/// <summary>
		/// Repeats the visibility test from OnCustomFieldChange, so a protected value is never
		/// copied without CanViewSensitiveInformation.
		/// </summary>
		void OnCopyToClipboard(object sender, EventArgs args)
		{
			if (!this.tvCustomValue.Selection.GetSelected(out TreeIter i))
			{
				return;
			}

			if (!(this.storeCustomValues.GetValue(i, MODEL_CUSTOM_VALUE_PASSWORDLISTITEM_COLUMN_ID) is PasswordListCustomValue passwordListItem))
			{
				return;
			}

			if (passwordListItem.IsProtected && !this.Engine.Role.CanViewSensitiveInformation(this.TouchConnection))
				return;

			ClipboardManager.Copy(this.Engine, passwordListItem.Value);
		}

		/// <summary>
		/// Only in read-only mode. The popover is reused, and with ReadOnly set its fields are not
		/// editable and its OK is hidden.
		/// </summary>
		void OnView(object sender, EventArgs args)
		{
			if (!this.ReadOnly)
			{
				return;
			}

			if (!this.tvCustomValue.Selection.GetSelected(out TreeIter i))
			{
				return;
			}

			if (!(this.storeCustomValues.GetValue(i, MODEL_CUSTOM_VALUE_PASSWORDLISTITEM_COLUMN_ID) is PasswordListCustomValue passwordListItem))
			{
				return;
			}

			this.popCustomValue.RelativeTo = sender as Widget;

			SetPopOverCustomValueControls(passwordListItem);
			this.popCustomValue.Popup();
		}

		/// <summary>
		/// The generator uses the complexity configured on the connection's security, so
		/// TouchConnection must be set. An empty result, such as a cancelled generator, leaves the
		/// password unchanged.
		/// </summary>
		void OnKeyGenerator(object sender, EventArgs args)
		{
			var pass = UIManager.ShowPasswordGenerator(
				this.Engine,
				true, PasswordComplexityManager.GetPasswordComplexity(this.Engine, this.TouchConnection.Security.PasswordComplexityId));

			if (!string.IsNullOrEmpty(pass))
			{
				this.txtPopPassword.Password = pass;
			}
		}

		/// <summary>
		/// The sub-dialog starts from the working copies, and they are replaced only when it
		/// returns Ok.
		/// </summary>
		void OnOTPAdvanced(object sender, EventArgs args)
		{
			var passwordListAdvancedOTPWindow = new Client.Windows.DataEntries.AdvancedOTPSettingsWindow
			{
				OTPTimeStep = this.otpTimeStep,
				OTPCodeSize = this.otpCodeSize,
				OTPHashAlgorithm = this.otpHashAlgorithm,
			};
			using (passwordListAdvancedOTPWindow)
			{
				if ((ResponseType)passwordListAdvancedOTPWindow.Run() != ResponseType.Ok)
					return;

				this.otpTimeStep = passwordListAdvancedOTPWindow.OTPTimeStep;
				this.otpCodeSize = passwordListAdvancedOTPWindow.OTPCodeSize;
				this.otpHashAlgorithm = passwordListAdvancedOTPWindow.OTPHashAlgorithm;
			}
		}

		/// <summary>
		/// Same pattern as the advanced OTP settings: the recovery codes are replaced only on Ok.
		/// </summary>
		void OnRecoveryCodes(object sender, EventArgs args)
		{
			var recoveryCodesWindow = new RecoveryCodesWindow(this.otpRecoveryCodes, this.TouchConnection);
			using (recoveryCodesWindow)
			{
				if ((ResponseType)recoveryCodesWindow.Run() != ResponseType.Ok)
					return;

				this.otpRecoveryCodes = recoveryCodesWindow.OTPRecoveryCodes;
			}
		}

		void OnToggleOkCustomValueButton(object sender, System.EventArgs args)
		{
			this.butOkCustomValue.Sensitive = !string.IsNullOrEmpty(this.txtCustomValueName.Text) && !string.IsNullOrEmpty(this.txtCustomValueValue.Password);
		}

		void OnToggleOkButton(object sender, System.EventArgs args)
		{
			this.butOk.Sensitive = !string.IsNullOrEmpty(this.txtPopUsername.Text);
		}

		/// <summary>
		/// Writes every value back into the same PasswordListItem instance. The expiration date
		/// becomes null when expiry is unchecked, and roles and custom values are read from their
		/// stores at this moment. The caller sees the result after the Ok response.
		/// </summary>
		void OnOk(object sender, EventArgs args)
		{
			this.PasswordListItem.Name = this.txtPopName.Text;
			this.PasswordListItem.Host = this.txtPopHost.Text;
			this.PasswordListItem.User = this.txtPopUsername.Text;
			this.PasswordListItem.Domain = this.txtPopDomain.Text;
			this.PasswordListItem.Password = this.txtPopPassword.Password;
			this.PasswordListItem.Description = this.txtPopDescription.Buffer.Text;
			this.PasswordListItem.Expire = this.chkPopExpire.Active;
			this.PasswordListItem.ExpirationDateTime = this.chkPopExpire.Active ? this.calPopExpireDate.Date : null;
			this.PasswordListItem.SortPriority = this.sbPopSortPriority.ValueAsInt;
			this.PasswordListItem.OTPKey = txtKey.Password;
			this.PasswordListItem.OTPQRCodeAccountName = txtQRCodeAccount.Text;
			this.PasswordListItem.OTPQRCodeApplicationName = txtQRCodeApplication.Text;
			this.PasswordListItem.OTPTimeStep = this.otpTimeStep;
			this.PasswordListItem.OTPCodeSize = this.otpCodeSize;
			this.PasswordListItem.OTPHashAlgorithm = this.otpHashAlgorithm;
			this.PasswordListItem.OTPRecoveryCodes = this.otpRecoveryCodes;
			this.PasswordListItem.Roles = this.Roles;
			this.PasswordListItem.CustomProperties = this.CustomValues;

			this.Respond(ResponseType.Ok);
			this.Hide();
		}
	}
}
