/*
 * Edits how a connection gets its credentials through a GTK form built from a Builder definition.
 * LoadConnectionInControls maps a CredentialModeInfo onto the mode combo and fields, and
 * SaveConnectionFromControls writes the active mode's values back after first clearing them.
 * SetControlStates shows, hides and enables the widget groups for the active mode, and is attached
 * to the mode and session combos' Changed events. Those handlers are detached while the stores are
 * refilled. A dynamic value, its description and the session ID it was chosen for are kept
 * together, so that a value picked for one session is dropped once another session is selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Client.Helpers;
using Client.Utils;
using Client.Windows.Select;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;

using Gtk;

namespace Client.Views
{
	/// <summary>
	/// A reusable panel built on BaseView, which exposes the Engine used here for credential
	/// lookups. Its Show flags decide which credential modes the combo offers.
	/// </summary>
	public class CredentialModeView : BaseView
	{
		/// <summary>
		/// Index of the column holding the Connection object in storeCredentialSession.
		/// CredentialConnectionID and OnButCredentialSession read the selected or listed sessions
		/// from this column.
		/// </summary>
		private const Int32 COLUMN_CREDENTIAL_SESSION_VALUE = 1;
		/// <summary>
		/// Index of the column holding the CredentialMode value in storeCredentialMode.
		/// CurrentCredentialMode casts the value read from it back to CredentialMode.
		/// </summary>
		private const Int32 COLUMN_CREDENTIAL_MODE_VALUE = 1;

		#region Gtk Initialize

		[Builder.Object]
		private readonly Button butCredentialDynamicValue;
		[Builder.Object]
		private readonly Button butCredentialConnectionGroup;
		[Builder.Object]
		private readonly Button butClearCredentialDynamicValue;
		[Builder.Object]
		private readonly Button butMyCredentials;
		[Builder.Object]
		private readonly Button butCredentialSession;
		[Builder.Object]
		private readonly CheckButton chkAlwaysAskPassword;
		[Builder.Object]
		private readonly CheckButton chkAllowCredentialsToToolsAddOn;
		[Builder.Object]
		private readonly ComboBox cbCredentialMode;
		[Builder.Object]
		private readonly ComboBox cbCredentialSession;
		[Builder.Object]
		private readonly Entry txtUserName;
		[Builder.Object]
		private readonly Entry txtDomain;
		[Builder.Object]
		private readonly Entry txtPrivateSearchString;
		[Builder.Object]
		private readonly Label lblName;
		[Builder.Object]
		private readonly ListStore storeCredentialMode;
		[Builder.Object]
		private readonly ListStore storeCredentialSession;
		[Builder.Object]
		private readonly SizeGroup sgUseCredentialRepository;
		[Builder.Object]
		private readonly SizeGroup sgUseCustomCredentialsPassword;
		[Builder.Object]
		private readonly SizeGroup sgUseCustomCredentialsDomain;
		[Builder.Object]
		private readonly SizeGroup sgUseCustomCredentialsUser;
		[Builder.Object]
		private readonly SizeGroup sgPrivateSearchString;
		[Builder.Object]
		private readonly PasswordStrength txtPasswordStrength;

		/// <summary>
		/// Not a Builder.Object field, because the constructor builds it by wrapping the raw entry
		/// and its visibility-toggle button.
		/// </summary>
		private readonly Client.Views.Controls.PasswordEntry txtPassword;

        #endregion

        #region Constructor/Destructor/Initializer

        /// <summary>
        /// Each view gets its own new Builder, so every instance owns a separate widget tree.
        /// </summary>
        public CredentialModeView(Connection connection) : this(connection, BuilderHelper.CreateBuilder()) { }

        private CredentialModeView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject(nameof(CredentialModeView)))
        {
			// Autoconnect fills the Builder.Object fields, so it must run before any of them is
			// used, including by Translate and LoadCredentialsMode.
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			this.Connection = connection;

			// Every mode is offered by default. Flags changed later take effect only the next time
			// the mode list is rebuilt, which happens in LoadConnectionInControls.
			this.ShowCredentialRepository = true;
			this.ShowCustomCredentials = true;
			this.ShowCustomCredentialsDomain = true;
			this.ShowCustomCredentialsPassword = true;
			this.ShowCustomCredentialsUser = true;
			this.ShowAllowCredentialsToToolsAddOn = true;
			this.ShowDefaultCredentials = true;
			this.ShowMyPersonalCredentials = true;
			this.ShowSessionCredentials = true;
			this.ShowNone = true;
			this.ShowPrivateVaultCredentials = true;
			this.ShowPromptCredentials = true;
			this.ShowSameAsManagement = true;

			txtPassword = new Controls.PasswordEntry(builder.GetRawOwnedObject("txtPassword"), new Controls.PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility")));
			// Links the strength meter to the wrapped entry, so it needs txtPassword to be created
			// first.
			this.txtPasswordStrength.PasswordEntry = this.txtPassword;
			// With the default flags, ShowDefaultCredentials removes None from the list, so the
			// selector here matches no entry.
			this.LoadCredentialsMode(CredentialMode.None);
		}
		#endregion
		#region Properties
		public Connection Connection { get; set; }
		public string ConnectionSubType { get; set; }
		public ConnectionType ConnectionType { get; set; }

		#region Control options

		[Category("Daldevel")]
		public bool ShowAllowCredentialsToToolsAddOn { get; set; }

		[Category("Daldevel")]
		public bool ShowCredentialRepository { get; set; }

		[Category("Daldevel")]
		public bool ShowCustomCredentials { get; set; }

		[Category("Daldevel")]
		public bool ShowCustomCredentialsDomain { get; set; }

		[Category("Daldevel")]
		public bool ShowCustomCredentialsPassword { get; set; }

		[Category("Daldevel")]
		public bool ShowCustomCredentialsUser { get; set; }

		[Category("Daldevel")]
		public bool ShowDefaultCredentials { get; set; }

		[Category("Daldevel")]
		public bool ShowMyPersonalCredentials { get; set; }

		[Category("Daldevel")]
		public bool ShowNone { get; set; }

		[Category("Daldevel")]
		public bool ShowPrivateVaultCredentials { get; set; }

		[Category("Daldevel")]
		public bool ShowPromptCredentials { get; set; }

		[Category("Daldevel")]
		public bool ShowSameAsManagement { get; set; }

		[Category("Daldevel")]
		public bool ShowSessionCredentials { get; set; }

		#endregion

		#region Connection properties

		protected string CredentialConnectionGroup { get; set; }

		/// <summary>
		/// Holds the ID of the session picked in cbCredentialSession, but only in the two
		/// repository modes. In every other mode, or when nothing is selected, it reads as an empty
		/// string.
		/// </summary>
		protected string CredentialConnectionID
		{
			get
			{
				if (this.CurrentCredentialMode == CredentialMode.CredentialRepository || this.CurrentCredentialMode == CredentialMode.CredentialRepositoryDynamic)
				{
					if (!this.cbCredentialSession.GetActiveIter(out TreeIter selectedIter))
						return (String.Empty);

					return (this.storeCredentialSession.GetValue(selectedIter, COLUMN_CREDENTIAL_SESSION_VALUE) as Connection)?.ID.ToString() ?? String.Empty;
				}

				return String.Empty;
			}
			set
			{
				// An empty value leaves the current selection untouched and shows no message.
				if (String.IsNullOrEmpty(value))
					return;

				bool success = false;
				this.storeCredentialSession.Foreach(delegate (ITreeModel model, TreePath path, TreeIter iter)
				{
					// IDs are compared in upper case, so GUID text that differs only in letter
					// case still matches. Returning true stops Foreach at the first match.
					if (((Connection)model.GetValue(iter, COLUMN_CREDENTIAL_SESSION_VALUE)).ID.ToString().ToUpper() == value.ToUpper())
					{
						this.cbCredentialSession.SetActiveIter(iter);
						success = true;
					}
					return (success);
				});

				// If no row matches, the user is warned that the saved session reference will be
				// lost.
				if (!success)
					UIManager.ShowValidationMessage(MsgResources.UnableToFindTheCredentialsSessionForTheToolsThisSettingWillBeLost);
			}
		}

		protected string CredentialDynamicConnectionID { get; set; }

		protected string CredentialDynamicDescription { get; set; }

		protected string CredentialDynamicValue { get; set; }

		/// <summary>
		/// Falls back to Default when no row is active. SetControlStates and
		/// SaveConnectionFromControls then treat the form as Default.
		/// </summary>
		private CredentialMode CurrentCredentialMode
		{
			get
			{
				// Verify that the value is valid
				if (!this.cbCredentialMode.GetActiveIter(out TreeIter selectedIter))
					return CredentialMode.Default;

				return (CredentialMode)this.storeCredentialMode.GetValue(selectedIter, COLUMN_CREDENTIAL_MODE_VALUE);
			}
		}

		#endregion

		#endregion Properties

		#region Functions

		/// <summary>
		/// Rebuilds the mode list before the fields are filled, so the Show flags and the engine
		/// state in force at this point decide what can be selected.
		/// </summary>
		public void LoadConnectionInControls(CredentialModeInfo modeInfoToLoad)
		{
			var newMode = CredentialMode.None;
			switch (modeInfoToLoad.CredentialSource)
			{
				case CredentialSourceMode.Connection:
					newMode = CredentialMode.Connection;
					break;
				case CredentialSourceMode.Manual:
					// Only one of Default and None is ever offered, because LoadCredentialsMode
					// removes None when Default is shown. Manual therefore maps to whichever of
					// the two is present. Sources not listed here stay None.
					newMode = this.ShowDefaultCredentials ? CredentialMode.Default : CredentialMode.None;
					break;
				case CredentialSourceMode.ConnectionDynamicPassword:
					newMode = CredentialMode.ConnectionDynamicPassword;
					break;
				case CredentialSourceMode.ForcePasswordOnConnection:
					newMode = CredentialMode.ForcePasswordOnConnection;
					break;
				case CredentialSourceMode.SameAsManagement:
					newMode = CredentialMode.SameAsManagement;
					break;
				case CredentialSourceMode.CredentialRepository:
					newMode = CredentialMode.CredentialRepository;
					break;
				case CredentialSourceMode.CredentialRepositoryDynamic:
					newMode = CredentialMode.CredentialRepositoryDynamic;
					break;
				case CredentialSourceMode.CredentialMyself:
					newMode = CredentialMode.Self;
					break;
				case CredentialSourceMode.CredentialPrivateVault:
					newMode = CredentialMode.PrivateVault;
					break;
			}

			this.LoadCredentialsMode(newMode);
			chkAllowCredentialsToToolsAddOn.Active = modeInfoToLoad.AllowCredentialsToToolsAddOn;
			txtUserName.Text = modeInfoToLoad.UserName;
			txtDomain.Text = modeInfoToLoad.Domain;
			txtPassword.Password = modeInfoToLoad.Password;
			chkAlwaysAskPassword.Active = modeInfoToLoad.PromptForCredentials;
			this.CredentialDynamicValue = modeInfoToLoad.CredentialDynamicValue;
			this.CredentialDynamicDescription = modeInfoToLoad.CredentialDynamicDescription;
			this.CredentialDynamicConnectionID = modeInfoToLoad.CredentialConnectionID;
			this.CredentialConnectionGroup = modeInfoToLoad.CredentialConnectionGroup;
			this.txtPrivateSearchString.Text = modeInfoToLoad.PrivateVaultSearchString;

			// The mode is read back from the combo rather than taken from newMode, because the
			// mode may be missing from the rebuilt list. Dynamic mode lists the user engine's
			// credential entries without a prompt row. Other modes list the main engine's
			// sessions.
			if (this.CurrentCredentialMode == CredentialMode.CredentialRepositoryDynamic)
				this.LoadCredentialSessions(this.Engine.UserEngine, this.Engine.UserEngine.CredentialsAndCredentialDataEntries, false);
			else
				this.LoadCredentialSessions(this.Engine);

			/* Must be after LoadCredentialsSession so the store get refresh. */
			this.CredentialConnectionID = modeInfoToLoad.CredentialConnectionID;

			// Runs after every field is set, so that visibility and the button labels reflect the
			// loaded values.
			this.SetControlStates();
		}

		/// <summary>
		/// Writes only the values that belong to the current mode. Values typed for other modes are
		/// discarded on save.
		/// </summary>
		public void SaveConnectionFromControls(ConnectionEditMode connectionEditMode, CredentialModeInfo credentialModeInfo)
		{
			// Clear credentials upon saving and reload it depending on the the current mode
			credentialModeInfo.UserName = String.Empty;
			credentialModeInfo.Domain = String.Empty;
			credentialModeInfo.Password = String.Empty;
			credentialModeInfo.CredentialConnectionID = String.Empty;
			credentialModeInfo.CredentialDynamicValue = String.Empty;
			credentialModeInfo.CredentialDynamicDescription = String.Empty;
			credentialModeInfo.CredentialConnectionID = String.Empty;
			credentialModeInfo.CredentialConnectionGroup = String.Empty;
			credentialModeInfo.PrivateVaultSearchString = String.Empty;

			// Drops a dynamic value picked for a different session. For example, if a value was
			// browsed while session A was selected and the user then switched to B, the IDs differ
			// and the value and description are cleared.
			if (this.CredentialDynamicConnectionID != this.CredentialConnectionID)
			{
				this.CredentialDynamicValue = String.Empty;
				this.CredentialDynamicDescription = String.Empty;
			}

			// The group is kept only when the selected session is the row whose ID is Guid.Empty.
			// In non-repository modes CredentialConnectionID is an empty string, which never
			// equals the Guid.Empty text, so the group is always cleared there.
			if (this.CredentialConnectionID != Guid.Empty.ToString())
				this.CredentialConnectionGroup = String.Empty;

			switch (this.CurrentCredentialMode)
			{
				// Default and None are both stored as Manual. LoadConnectionInControls turns
				// Manual back into whichever of the two is offered.
				case CredentialMode.Default:
				case CredentialMode.None:
					credentialModeInfo.CredentialSource = CredentialSourceMode.Manual;
					break;

				case CredentialMode.ForcePasswordOnConnection:
					credentialModeInfo.CredentialSource = CredentialSourceMode.ForcePasswordOnConnection;
					break;

				case CredentialMode.SameAsManagement:
					credentialModeInfo.CredentialSource = CredentialSourceMode.SameAsManagement;
					break;

				case CredentialMode.Connection:
					credentialModeInfo.CredentialSource = CredentialSourceMode.Connection;
					credentialModeInfo.UserName = this.txtUserName.Text;
					credentialModeInfo.Domain = this.txtDomain.Text;
					// When the user is always prompted, no password is stored.
					credentialModeInfo.Password = this.chkAlwaysAskPassword.Active ? string.Empty : this.txtPassword.Password;
					credentialModeInfo.PromptForCredentials = this.chkAlwaysAskPassword.Active;
					break;

				case CredentialMode.CredentialRepository:
					credentialModeInfo.CredentialSource = CredentialSourceMode.CredentialRepository;
					credentialModeInfo.CredentialConnectionID = this.CredentialConnectionID;
					credentialModeInfo.CredentialDynamicValue = this.CredentialDynamicValue;
					credentialModeInfo.CredentialDynamicDescription = this.CredentialDynamicDescription;
					credentialModeInfo.CredentialConnectionGroup = this.CredentialConnectionGroup;
					break;

				case CredentialMode.PrivateVault:
					credentialModeInfo.CredentialSource = CredentialSourceMode.CredentialPrivateVault;
					credentialModeInfo.PrivateVaultSearchString = this.txtPrivateSearchString.Text;
					break;

				case CredentialMode.CredentialRepositoryDynamic:
					credentialModeInfo.CredentialSource = CredentialSourceMode.CredentialRepositoryDynamic;
					credentialModeInfo.CredentialConnectionID = this.CredentialConnectionID;
					credentialModeInfo.CredentialDynamicValue = this.CredentialDynamicValue;
					credentialModeInfo.CredentialDynamicDescription = this.CredentialDynamicDescription;
					credentialModeInfo.CredentialConnectionGroup = this.CredentialConnectionGroup;
					break;

				case CredentialMode.ConnectionDynamicPassword:
					credentialModeInfo.CredentialSource = CredentialSourceMode.ConnectionDynamicPassword;
					break;

				case CredentialMode.Self:
					credentialModeInfo.CredentialSource = CredentialSourceMode.CredentialMyself;
					break;
			}

			credentialModeInfo.AllowCredentialsToToolsAddOn = chkAllowCredentialsToToolsAddOn.Active;
		}


		/// <summary>
		/// Can be called directly or through the Changed adapter below. It reads the mode once and
		/// derives every widget's state from it and from the Show flags.
		/// </summary>
		public void SetControlStates()
		{
			var mode = this.CurrentCredentialMode;

			#region Radio button visibility

			// The session row is shown in both repository modes, whatever the Show flags are.
			this.sgUseCredentialRepository.Widgets.ForEach(delegate (Widget widget)
			{
				widget.Visible = mode == CredentialMode.CredentialRepository || mode == CredentialMode.CredentialRepositoryDynamic;
			});
			this.sgUseCustomCredentialsPassword.Widgets.ForEach(delegate (Widget widget)
			{
				widget.Visible = this.ShowCustomCredentialsPassword && mode == CredentialMode.Connection;
			});
			this.sgUseCustomCredentialsDomain.Widgets.ForEach(delegate (Widget widget)
			{
				widget.Visible = this.ShowCustomCredentialsDomain && mode == CredentialMode.Connection;
			});
			this.sgUseCustomCredentialsUser.Widgets.ForEach(delegate (Widget widget)
			{
				widget.Visible = this.ShowCustomCredentialsUser && mode == CredentialMode.Connection;
			});

			this.butMyCredentials.Visible = (mode == CredentialMode.Self);
			this.sgPrivateSearchString.Widgets.ForEach(delegate (Widget widget)
			{
				widget.Visible = (mode == CredentialMode.PrivateVault);
			});

			#endregion

			#region Never setup visible it has been done elsewhere and it will cause only problems.

			// Only visibility follows the flag. Sensitivity is set to true further down.
			this.chkAllowCredentialsToToolsAddOn.Visible = this.ShowAllowCredentialsToToolsAddOn;

			#endregion

			#region Set setup State

			// The password entry is disabled while the always-ask box is checked, matching the
			// empty password that is saved in that case.
			this.txtPassword.Sensitive = !this.chkAlwaysAskPassword.Active;
			this.butCredentialSession.Sensitive = true;
			this.cbCredentialSession.Sensitive = true;
			this.butMyCredentials.Sensitive = true;
			this.chkAllowCredentialsToToolsAddOn.Sensitive = true;

			// Read once, because each read of CredentialConnectionID queries the session combo.
			// The group button appears only when the Guid.Empty row is selected.
			var connectionId = this.CredentialConnectionID;
			this.butCredentialConnectionGroup.Visible = (connectionId == Guid.Empty.ToString());
			var connectionGroup = this.CredentialConnectionGroup;
			this.butCredentialConnectionGroup.Label = String.IsNullOrEmpty(connectionGroup) ? UIResources.lblAll : connectionGroup;

			// CredentialTypeManager decides from the selected session whether a dynamic value
			// applies. The flag passed to it tells it whether the dynamic private-vault mode is
			// active.
			this.butCredentialDynamicValue.Visible = CredentialTypeManager.SupportCredentialDynamicValue(this.Engine, connectionId, mode == CredentialMode.CredentialRepositoryDynamic);

			// The stored description is shown only if it was chosen for the session now selected.
			// Otherwise the button shows its default label and the clear button is hidden.
			if (!String.IsNullOrEmpty(this.CredentialDynamicDescription) && this.CredentialDynamicConnectionID == connectionId)
			{
				this.butClearCredentialDynamicValue.Visible = true;
				this.butCredentialDynamicValue.Label = this.CredentialDynamicDescription;
			}
			else
			{
				this.butCredentialDynamicValue.Label = UIResources.butCredentialDynamicValue;
				this.butClearCredentialDynamicValue.Visible = false;
			}

			#endregion
		}

		/// <summary>
		/// In private mode the selected credential is looked up in the user engine. A null result
		/// or a cancelled result leaves every stored value unchanged.
		/// </summary>
		protected void BrowseCredentialDynamicParameter(Boolean isPrivate = false)
		{
			Connection parameters = new Connection();

			var result = CredentialTypeManager.BrowseDynamicValue(this.Engine, parameters, (isPrivate ? this.Engine.UserEngine : this.Engine).FindConnection(this.CredentialConnectionID), this.CredentialDynamicValue, this.CredentialDynamicDescription);

			if (result == null || result.Result == false)
				return;

			this.CredentialDynamicValue = result.Value;
			this.CredentialDynamicDescription = result.Description;
			// Records which session the value belongs to. SetControlStates and
			// SaveConnectionFromControls use this to detect a stale value.
			this.CredentialDynamicConnectionID = this.CredentialConnectionID;

			SetControlStates();
		}

		/// <summary>
		/// Opens a group picker over the user engine's credentials in private mode, or over the
		/// main engine's otherwise. The window is disposed when the using block ends.
		/// </summary>
		protected void SelectCredentialConnectionGroup(Button label, Boolean isPrivate = false)
		{
			using (var window = new SelectGroupWindow(this.Engine, false, false, false, true))
			{
				window.LoadConnectionList(this.CredentialConnectionGroup, isPrivate ? Engine.UserEngine.Credentials : Engine.Credentials, false, true, true,ConnectionViewMode.Tree);

				var result = (ResponseType)window.Run();

				// Only OK changes the group. The control states are refreshed whether the dialog
				// was accepted or cancelled.
				if (result == ResponseType.Ok)
					this.CredentialConnectionGroup = window.CurrentGroup;

				this.SetControlStates();
			}
		}

		#endregion

		#region Event Handlers

		#region Credentials

		/// <summary>
		/// The dynamic private-vault mode browses against the user engine.
		/// </summary>
		private void OnCredentialDynamicValue(System.Object sender, EventArgs args)
		{
			this.BrowseCredentialDynamicParameter(this.CurrentCredentialMode == CredentialMode.CredentialRepositoryDynamic);
		}

		private void OnCredentialConnectionGroup(System.Object sender, EventArgs args)
		{
			this.SelectCredentialConnectionGroup(this.butCredentialConnectionGroup, this.CurrentCredentialMode == CredentialMode.CredentialRepositoryDynamic);
		}

		/// <summary>
		/// Clears all three dynamic fields together, so no orphaned session ID remains to match a
		/// later selection.
		/// </summary>
		private void OnClearCredentialDynamicValue(System.Object sender, EventArgs args)
		{
			this.CredentialDynamicValue = String.Empty;
			this.CredentialDynamicDescription = String.Empty;
			this.CredentialDynamicConnectionID = String.Empty;
			this.SetControlStates();
		}

		private void OnButCredentialSession(object sender, EventArgs args)
		{
			List<Connection> connections = new List<Connection>();
			// Returning false keeps Foreach going, so every row's Connection is collected and
			// passed to the credential browser.
			this.storeCredentialSession.Foreach(delegate (ITreeModel model, TreePath path, TreeIter iter)
			{
				connections.Add(model.GetValue(iter, COLUMN_CREDENTIAL_SESSION_VALUE) as Connection);
				return (false);
			});

			ActionManager.BrowseCredentials(this.Engine, connections.ToArray(), false);
		}

		private void OnButMyCredentials(System.Object sender, EventArgs args)
		{
			ActionManager.EditMyPersonalCredentials(this.Engine);
		}

		/// <summary>
		/// Builds the offered modes in a fixed order, then refills the combo and selects
		/// selectedValue if it is in the list. With all flags on, a non-global engine, a
		/// non-private connection and no current private connection manager, the list is Default,
		/// ForcePasswordOnConnection, ConnectionDynamicPassword, Connection, CredentialRepository,
		/// Self, SameAsManagement and PrivateVault.
		/// </summary>
		private void LoadCredentialsMode(CredentialMode selectedValue)
		{
			List<CredentialMode> values = new List<CredentialMode>();

			if (this.ShowNone)
				values.Add(CredentialMode.None);

			if (this.ShowDefaultCredentials)
			{
				values.Remove(CredentialMode.None);
				values.Add(CredentialMode.Default);
			}

			if (this.ShowPromptCredentials)
				values.Add(CredentialMode.ForcePasswordOnConnection);

			if (this.ShowSessionCredentials)
				values.Add(CredentialMode.ConnectionDynamicPassword);

			if (this.ShowCustomCredentials)
				values.Add(CredentialMode.Connection);

			if (this.ShowCredentialRepository)
				values.Add(CredentialMode.CredentialRepository);

			// The repository mode is withdrawn for a global engine. It is also withdrawn when the
			// connection, or its legacy parent, is private and the data source does not allow
			// repository credentials in the private vault.
			if (Engine.IsGlobal || (this.Connection != null && (this.Connection.IsPrivate || (this.Connection.ParentLegacy != null && this.Connection.ParentLegacy.IsPrivate)) && !this.Engine.DataSourceSettings.AllowCredentialRepositoryInPrivateVault))
				values.Remove(CredentialMode.CredentialRepository);

			if (this.ShowMyPersonalCredentials)
				values.Add(CredentialMode.Self);

			if (this.ShowSameAsManagement)
				values.Add(CredentialMode.SameAsManagement);

			// The private-vault option becomes the dynamic repository mode while
			// PrivateConnectionManager.IsCurrent is true.
			if (this.ShowPrivateVaultCredentials)
				values.Add(PrivateConnectionManager.IsCurrent ? CredentialMode.CredentialRepositoryDynamic : CredentialMode.PrivateVault);

			// SetControlStates is detached so that clearing and refilling the store does not fire
			// it for each intermediate change. The finally block reattaches it even if populating
			// throws.
			this.cbCredentialMode.Changed -= SetControlStates;
			try
			{
				this.storeCredentialMode.Clear();
				this.cbCredentialMode.PopulateLocalizedFromList(values, value => (value == selectedValue), null, null);
			}
			finally
			{
				this.cbCredentialMode.Changed += SetControlStates;
			}
		}

		/// <summary>
		/// Matches the Changed event signature, so SetControlStates can be attached to and detached
		/// from the combos.
		/// </summary>
		private void SetControlStates(object sender, EventArgs args)
		{
			SetControlStates();
		}

		/// <summary>
		/// Refills the session combo through UIHelper, with SetControlStates detached for the same
		/// reason as in LoadCredentialsMode. A null connections array is passed on as is.
		/// </summary>
		private void LoadCredentialSessions(ConnectionEngine engine, Connection[] connections = null, bool addPromptOnConnection = true)
		{
			try
			{
				this.cbCredentialSession.Changed -= SetControlStates;
				UIHelper.LoadCredentialSessions(engine, this.cbCredentialSession, connections, addPromptOnConnection, false);
			}
			finally
			{
				this.cbCredentialSession.Changed += SetControlStates;
			}
		}

		#endregion

		#endregion
	}
}
