/*
 * Edits a connection's one-time-password settings in a GTK panel whose widgets come from a Builder
 * file. The constructor wraps the key entry and its visibility button, then LoadSettings fills the
 * combo stores and selects the connection's current values. While the panel is open, the browse
 * handlers change the entry selection and the recovery-codes handler replaces the held codes;
 * SetControlStates, rerun on source or combine-mode changes, enables the inputs the chosen source
 * uses. SaveInConnection writes the widgets back, resetting most fields the chosen source does not
 * use, so recoveryCodeItems is state shared by loading, the recovery window and saving.
 */
namespace Client.Views.Connections {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Client.Controls;
	using Client.Helpers;
	using Client.Utils;
	using Client.Views.Controls;
	using Client.Windows;
	using Daldevel.RemoteDesktopManager;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Managers;
	using Daldevel.RemoteDesktopManager.Properties;
	using Gtk;
	using GLib;

	public partial class ConnectionOTPSettingsView: BaseConnectionSettingsView {
		/// <summary>
		/// Column indexes used on the combo stores: values are read from column 1, and the two
		/// connection stores are filled with the full name in column 0 and the Connection object in
		/// column 1.
		/// </summary>
		private const int COMBOBOX_NAME = 0;
		private const int COMBOBOX_VALUE = 1;

		#region "Widgets"
		[Builder.Object] private readonly ComboBox cbSource;
		[Builder.Object] private readonly ListStore storeSource;
		[Builder.Object] private readonly Label lblSourceInherited;
		[Builder.Object] private readonly SizeGroup sgCustom;
		[Builder.Object] private readonly Entry txtAccount;
		[Builder.Object] private readonly Entry txtApplication;
		[Builder.Object] private readonly SpinButton sbTimeStep;
		[Builder.Object] private readonly ComboBox cbCodeSize;
		[Builder.Object] private readonly ListStore storeCodeSize;
		[Builder.Object] private readonly ComboBox cbHashAlgorithm;
		[Builder.Object] private readonly ListStore storeHashAlgorithm;
		[Builder.Object] private readonly ComboBox cbOTPConnection;
		[Builder.Object] private readonly ListStore storeOTPConnection;
		[Builder.Object] private readonly Button butBrowseOTP;
		[Builder.Object] private readonly ComboBox cbOTPPrivateConnection;
		[Builder.Object] private readonly ListStore storeOTPPrivateConnection;
		[Builder.Object] private readonly Button butBrowsePrivateOTP;
		[Builder.Object] private readonly Entry txtPrivateVaultSearch;
		[Builder.Object] private readonly Label lblCombineMode;
		[Builder.Object] private readonly ComboBox cbCombineMode;
		[Builder.Object] private readonly ListStore storeCombineMode;
		[Builder.Object] private readonly Image imgCombineModeInfo;
		[Builder.Object] private readonly Label lblUsageInherited;
		[Builder.Object] private readonly Label lblCombinationString;
		[Builder.Object] private readonly Entry txtCombinationString;

		/// <summary>
		/// These two are not Builder-bound fields; the constructor builds them around raw objects
		/// taken from the Builder.
		/// </summary>
		private readonly PasswordEntry txtKey;
		private readonly PasswordVisibilityButton butKeyVisibility;
		#endregion

		/// <summary>
		/// Recovery codes held while the panel is open; SaveInConnection stores them only when the
		/// source is Specify and otherwise clears them to null.
		/// </summary>
		private RecoveryCodeItem[] recoveryCodeItems;
		private Connection clonedConnection;
		private bool isNewEntry;

		public ConnectionOTPSettingsView(ConnectionEngine engine, Connection connection) : base(engine, connection) {
			// The visibility button is built first because the PasswordEntry constructor takes it.
			this.butKeyVisibility = new PasswordVisibilityButton(Builder.GetRawOwnedObject(nameof(this.butKeyVisibility)));
			this.txtKey = new PasswordEntry(this.Builder.GetRawOwnedObject(nameof(this.txtKey)), this.butKeyVisibility);
			this.imgCombineModeInfo.TooltipText = string.Format(MsgResources.IfXIsSelectedOTPWillBeUsedInSessionSpecificManner, LocalizationManager.GetEnumText(OTPCombineMode.SessionSpecific));
			// The key can be revealed only by an admin or vault owner, or when the connection is
			// private.
			this.butKeyVisibility.Visible = this.Engine.IsAdminOrVaultOwner || this.Connection.IsPrivate;
			// Runs after both wrappers exist, since LoadSettings assigns txtKey.Password.
			this.LoadSettings();
		}

		/// <summary>
		/// Falls back to Inherit when the source combo has no active row.
		/// </summary>
		private CredentialSourceMode CurrentSourceMode {
			get {
				if (this.cbSource.GetActiveIter(out TreeIter iter))
					return (CredentialSourceMode)this.storeSource.GetValue(iter, COMBOBOX_VALUE);

				return CredentialSourceMode.Inherit;
			}
		}

		/// <summary>
		/// Falls back to KeepLast when no combine mode is selected, the same value saved for
		/// Inherit.
		/// </summary>
		private OTPCombineMode CurrentCombineMode {
			get {
				if (this.cbCombineMode.GetActiveIter(out TreeIter iter))
					return (OTPCombineMode)this.storeCombineMode.GetValue(iter, COMBOBOX_VALUE);

				return OTPCombineMode.KeepLast;
			}
		}

		/// <summary>
		/// The getter yields the selected entry's ID as a string, or empty when nothing is selected
		/// or the row holds no Connection. The setter selects the first row whose ID string equals
		/// the value; returning true stops Foreach. With no match the current selection is left
		/// unchanged.
		/// </summary>
		private string OTPConnectionID {
			get {
				if (!this.cbOTPConnection.GetActiveIter(out TreeIter iter))
					return string.Empty;
				
				if (!(this.storeOTPConnection.GetValue(iter, COMBOBOX_VALUE) is Connection conn))
					return string.Empty;
				
				return conn.ID.ToString();
			}

			set {
				this.storeOTPConnection.Foreach((model, path, iter) => {
					if (!(model.GetValue(iter, COMBOBOX_VALUE) is Connection conn))
						return false;

					if (conn.ID.ToString() != value)
						return false;
					
					this.cbOTPConnection.SetActiveIter(iter);
					return true;
				});
			}
		}

		/// <summary>
		/// Same lookup as OTPConnectionID, against the private-vault store and combo.
		/// </summary>
		private string OTPPrivateConnectionID {
			get {
				if (!this.cbOTPPrivateConnection.GetActiveIter(out TreeIter iter))
					return string.Empty;
				
				if (!(this.storeOTPPrivateConnection.GetValue(iter, COMBOBOX_VALUE) is Connection conn))
					return string.Empty;
				
				return conn.ID.ToString();
			}

			set {
				this.storeOTPPrivateConnection.Foreach((model, path, iter) => {
					if (!(model.GetValue(iter, COMBOBOX_VALUE) is Connection conn))
						return false;

					if (conn.ID.ToString() != value)
						return false;
					
					this.cbOTPPrivateConnection.SetActiveIter(iter);
					return true;
				});
			}
		}

		/// <summary>
		/// Returns false without touching the connection if any of the four combos has no active
		/// row. For example, with ExistingConnection chosen: key, account and application become
		/// empty, code size and hash become Default, ConnectionID comes from the shared combo, the
		/// search string is emptied, and the combine mode comes from its combo.
		/// </summary>
		public override bool SaveInConnection(Connection connectionToSave) {
			if (!this.cbSource.GetActiveIter(out var sourceIter) ||
			    !this.cbCodeSize.GetActiveIter(out var codeSizeIter) ||
			    !this.cbHashAlgorithm.GetActiveIter(out var hashAlgoIter) ||
			    !this.cbCombineMode.GetActiveIter(out var combineModeIter))
				return false;
			
			connectionToSave.OTP.SourceMode = (CredentialSourceMode)this.storeSource.GetValue(sourceIter, COMBOBOX_VALUE);

			connectionToSave.OTP.Key = connectionToSave.OTP.SourceMode == CredentialSourceMode.Specify ? this.txtKey.Password : string.Empty;
			connectionToSave.OTP.QRCodeAccountName = connectionToSave.OTP.SourceMode == CredentialSourceMode.Specify ? this.txtAccount.Text : string.Empty;
			connectionToSave.MetaInformation.OTPRecoveryCodes = connectionToSave.OTP.SourceMode == CredentialSourceMode.Specify
				? this.recoveryCodeItems
				: null;
			connectionToSave.OTP.QRCodeApplicationName = connectionToSave.OTP.SourceMode == CredentialSourceMode.Specify ? this.txtApplication.Text : string.Empty;
			connectionToSave.OTP.CodeSize = connectionToSave.OTP.SourceMode == CredentialSourceMode.Specify
				? (OTPCodeSize)this.storeCodeSize.GetValue(codeSizeIter, COMBOBOX_VALUE)
				: OTPCodeSize.Default;
			// Time step is saved whatever the source, unlike the other Specify-only fields.
			connectionToSave.OTP.TimeStep = this.sbTimeStep.ValueAsInt;
			connectionToSave.OTP.HashAlgorithm = connectionToSave.OTP.SourceMode == CredentialSourceMode.Specify
				? (OTPHashAlgorithm)this.storeHashAlgorithm.GetValue(hashAlgoIter, COMBOBOX_VALUE)
				: OTPHashAlgorithm.Default;
			// Both entry sources write the same ConnectionID field; the mode decides which combo
			// supplies it, and an empty selection saves an empty ID.
			if (connectionToSave.OTP.SourceMode == CredentialSourceMode.ExistingConnection)
			{
                connectionToSave.OTP.ConnectionID = this.OTPConnectionID;
            }
			else if(connectionToSave.OTP.SourceMode == CredentialSourceMode.ExistingConnectionPrivate)
			{
                connectionToSave.OTP.ConnectionID = this.OTPPrivateConnectionID;
            }
            else
			{
				connectionToSave.OTP.ConnectionID = string.Empty;
			}
			connectionToSave.OTP.PrivateVaultSearchString = connectionToSave.OTP.SourceMode == CredentialSourceMode.PrivateVaultSearchString ? this.txtPrivateVaultSearch.Text : string.Empty;
			// Inherit always saves KeepLast, discarding the combo choice.
			connectionToSave.OTP.CombineMode = connectionToSave.OTP.SourceMode != CredentialSourceMode.Inherit ? this.CurrentCombineMode : OTPCombineMode.KeepLast;
			// The combine string is kept only for the four username/password modes, the same set
			// that makes the field visible in SetControlStates.
			connectionToSave.OTP.CombineString = connectionToSave.OTP.SourceMode != CredentialSourceMode.Inherit && this.CurrentCombineMode is OTPCombineMode.AfterConnectionUsername or OTPCombineMode.BeforeConnectionUsername or OTPCombineMode.AfterConnectionPassword or OTPCombineMode.BeforeConnectionPassword
				? this.txtCombinationString.Text
				: string.Empty;

			return true;
		}

		private void LoadSettings() {
			this.clonedConnection = this.Connection.Clone(true, false);
			this.isNewEntry = string.IsNullOrEmpty(this.Connection.CreatedBy);

			// Modes are added in display order; Inherit is always first.
			List<CredentialSourceMode> credentialSourceMode = [
				CredentialSourceMode.Inherit,
			];

			// Group is not offered for BRAROVAN entries.
			if (this.Connection.ConnectionType != ConnectionType.BRAROVAN)
			{
				credentialSourceMode.Add(CredentialSourceMode.Group);
			}
			
			credentialSourceMode.Add(CredentialSourceMode.Specify);
			credentialSourceMode.Add(CredentialSourceMode.CurrentSessionToken);

			var privateVaultIsSupported = PrivateConnectionManager.IsSupported(this.Engine);
			// Shared-entry sourcing is offered when private vaults are unsupported, when the
			// private vault is not current, or when the data source allows credential repositories
			// in the private vault.
			if (!privateVaultIsSupported || !PrivateConnectionManager.IsCurrent || ConnectionManager.DataSourceSettings.AllowCredentialRepositoryInPrivateVault)
			{
				credentialSourceMode.Add(CredentialSourceMode.ExistingConnection);
			}
			// With private-vault support exactly one more mode is added: the private-entry choice
			// when the private vault is current, otherwise the search-string source.
			if (privateVaultIsSupported)
				credentialSourceMode.Add(PrivateConnectionManager.IsCurrent ? CredentialSourceMode.ExistingConnectionPrivate : CredentialSourceMode.PrivateVaultSearchString);

        // Selects the saved source mode; CurrentSessionToken is shown with the session-credentials
        // label instead of its enum text.
        WidgetUtils.PopulateLocalizedFromList(this.cbSource, credentialSourceMode.ToArray(), value => value == this.Connection.OTP.SourceMode, overridenStrings: new Dictionary<CredentialSourceMode, string> { {CredentialSourceMode.CurrentSessionToken, UIResources.lblCurrentSessionCredentials} });
			WidgetUtils.PopulateLocalized(this.cbCombineMode,
				value => value == this.Connection.OTP.CombineMode,
				this.Connection.ConnectionType == ConnectionType.BRAROVAN ? new[] { OTPCombineMode.None } : null);
			this.txtCombinationString.Text = this.Connection.OTP.CombineString;

      // Both stores are filled before the switch below, so the ID setters can find the saved
      // entry's row.
      UIHelper.GetAvailableOTPEntries(this.Engine.SharedEngine).ForEach(conn => { this.storeOTPConnection.AppendValues(conn.GetNameFull(this.Engine), conn); });
			UIHelper.GetAvailableOTPEntries(this.Engine.UserEngine).ForEach(conn => { this.storeOTPPrivateConnection.AppendValues(conn.GetNameFull(this.Engine), conn); });

			// Only the two entry sources restore a combo selection; for other sources both entry
			// combos stay unselected.
			switch (this.Connection.OTP.SourceMode) {
				case CredentialSourceMode.ExistingConnection:
					this.OTPConnectionID = this.Connection.OTP.ConnectionID;
					break;
				case CredentialSourceMode.ExistingConnectionPrivate:
				  this.OTPPrivateConnectionID = this.Connection.OTP.ConnectionID;
					break;
			}

			// Every value is loaded whatever the source, so switching sources in the panel shows
			// the saved values, though saving resets them unless the source uses them.
			this.txtKey.Password = this.Connection.OTP.Key;
			this.txtAccount.Text = this.Connection.OTP.QRCodeAccountName;
			this.recoveryCodeItems = this.Connection.MetaInformation.OTPRecoveryCodes;
			this.txtApplication.Text = this.Connection.OTP.QRCodeApplicationName;
			this.sbTimeStep.Value = this.Connection.OTP.TimeStep;
			this.txtPrivateVaultSearch.Text = this.Connection.OTP.PrivateVaultSearchString;
			WidgetUtils.PopulateLocalized<OTPCodeSize>(this.cbCodeSize, value => value == this.Connection.OTP.CodeSize);
			WidgetUtils.PopulateLocalized<OTPHashAlgorithm>(this.cbHashAlgorithm, value => value == this.Connection.OTP.HashAlgorithm);
		}

		private void OnBrowseOTP(object sender, EventArgs args) {
			// Picks from the data source's OTP credentials; a null result (nothing chosen) leaves
			// the selection as it was.
			var otp = ActionManager.BrowseCredentials(this.Engine, EngineCurrencyManager.DataSourceEngine.OTPCredentials, false);
			
			if (otp == null)
				return;
			
			// If the chosen entry is not in the shared store, the setter matches no row and the
			// selection does not change.
			this.OTPConnectionID = otp.ID.ToString();
		}
		
		private void OnBrowseOTPPrivate(object sender, EventArgs args) {
			// Same as OnBrowseOTP, browsing the private vault engine's OTP credentials and setting
			// the private combo.
			var otp = ActionManager.BrowseCredentials(this.Engine, PrivateConnectionManager.Engine.OTPCredentials, false);
			
			if (otp == null)
				return;
			
			this.OTPPrivateConnectionID = otp.ID.ToString();
		}

		private void OnRecoveryCodes(object sender, EventArgs args) {
			// The window gets the current codes; only an Ok response replaces them, and they reach
			// the connection only when SaveInConnection runs with Specify.
			using var recoveryCodesWindow = new RecoveryCodesWindow(this.recoveryCodeItems, this.Connection);
			
			if (recoveryCodesWindow.Run() != (int)ResponseType.Ok)
				return;
			
			this.recoveryCodeItems = recoveryCodesWindow.OTPRecoveryCodes;
		}

		/// <summary>
		/// Enables the inputs that the chosen source saves (see SaveInConnection): the key and its
		/// settings for Specify, the matching entry combo or the search text for the entry and
		/// vault-search sources, and the combine settings for any source but Inherit, the string
		/// only for the username/password combine modes.
		/// </summary>
		private void SetControlStates() {
			var mode = this.CurrentSourceMode;
			var isSpecify = mode == CredentialSourceMode.Specify;
			var isInherit = mode == CredentialSourceMode.Inherit;

			this.lblSourceInherited.Visible = isInherit;
			this.lblUsageInherited.Visible = isInherit;
			this.txtKey.Sensitive = isSpecify;
			this.txtAccount.Sensitive = isSpecify;
			this.txtApplication.Sensitive = isSpecify;
			this.cbCodeSize.Sensitive = isSpecify;
			this.cbHashAlgorithm.Sensitive = isSpecify;
			// One chained assignment enables the combo and its browse button together.
			this.cbOTPConnection.Sensitive = this.butBrowseOTP.Sensitive = mode == CredentialSourceMode.ExistingConnection;
			this.cbOTPPrivateConnection.Sensitive = this.butBrowsePrivateOTP.Sensitive = mode == CredentialSourceMode.ExistingConnectionPrivate;
			this.txtPrivateVaultSearch.Sensitive = mode == CredentialSourceMode.PrivateVaultSearchString;

			this.lblCombineMode.Sensitive = this.cbCombineMode.Sensitive = !isInherit;
			// Pattern `is ... or ...` binds tighter than `&&`, so the string field shows only when
			// the source is not Inherit and the mode is one of the four username/password modes.
			var usesString = !isInherit && this.CurrentCombineMode is OTPCombineMode.AfterConnectionUsername or OTPCombineMode.BeforeConnectionUsername or OTPCombineMode.AfterConnectionPassword or OTPCombineMode.BeforeConnectionPassword;
			this.lblCombinationString.Visible = this.txtCombinationString.Visible = usesString;
		}

		/// <summary>
		/// The full state pass reruns because combine-string visibility depends on the source as
		/// well as the combine mode.
		/// </summary>
		private void OnSourceChange(object sender, EventArgs args) {
			this.SetControlStates();
		}

		/// <summary>
		/// Rerunning SetControlStates shows or hides the combination string to match the newly
		/// selected mode.
		/// </summary>
		private void OnCombineModeChange(object sender, EventArgs args) {
			this.SetControlStates();
		}
	}
}
