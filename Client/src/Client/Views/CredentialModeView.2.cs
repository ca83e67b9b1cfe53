/*
 * Edits a connection's credential settings in a GTK box built from a builder definition, moving
 * values between a CredentialModeInfo record and the widgets. LoadConnectionInControls maps the
 * stored credential source to a CredentialMode, rebuilds the mode combo, fills the fields and the
 * session list, and then selects the stored credential entry. SaveConnectionFromControls maps the
 * selected mode back and copies only the fields that mode uses. SetControlStates recomputes
 * visibility and sensitivity from the selected mode; it is wired to both combos' Changed events,
 * which are detached while a combo is repopulated. The dynamic value, its description and the
 * group are held in properties rather than widgets, and the browse and group dialogs update them.
 */
using System;
using System.Collections.Generic;
using GLib;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

namespace Client.Views
{
	using UIHelper = Client.Helpers.UIHelper;

	public class CredentialModeView : Box
	{
		/// <summary>
		/// Index of the store column that holds the Connection object for each credential session
		/// row.
		/// </summary>
		private const int COLUMN_CREDENTIAL_SESSION_VALUE = 1;
		/// <summary>
		/// Index of the store column that holds the CredentialMode value for each mode row;
		/// CurrentCredentialMode casts it back to the enum.
		/// </summary>
		private const int COLUMN_CREDENTIAL_MODE_VALUE = 1;

		#pragma warning disable 649, 169

		/// <summary>
		/// Autoconnect in the private constructor fills these fields by matching their names to
		/// objects in the builder definition, so they are null until that call.
		/// </summary>
		[Builder.Object] private Button butCredentialDynamicValue;
		[Builder.Object] private Button butCredentialConnectionGroup;
		[Builder.Object] private Button butClearCredentialDynamicValue;
		[Builder.Object] private Button butMyCredentials;
		[Builder.Object] private Button butCredentialSession;
		[Builder.Object] private CheckButton chkAlwaysAskPassword;
		[Builder.Object] private CheckButton chkAllowCredentialsToToolsAddOn;
		[Builder.Object] private ComboBox cbCredentialMode;
		[Builder.Object] private ComboBox cbCredentialSession;
		[Builder.Object] private Entry txtUserName;
		[Builder.Object] private Entry txtDomain;
		[Builder.Object] private Entry txtPrivateSearchString;
		[Builder.Object] private Label lblName;
		[Builder.Object] private ListStore storeCredentialMode;
		[Builder.Object] private ListStore storeCredentialSession;
		[Builder.Object] private SizeGroup sgUseCredentialRepository;
		[Builder.Object] private SizeGroup sgUseCustomCredentialsPassword;
		[Builder.Object] private SizeGroup sgUseCustomCredentialsDomain;
		[Builder.Object] private SizeGroup sgUseCustomCredentialsUser;
		[Builder.Object] private SizeGroup sgPrivateSearchString;

		#pragma warning restore 649, 169

		/// <summary>
		/// Wraps the raw builder entry and its visibility button; txtPasswordStrength reads from
		/// this wrapper, so it must be created first.
		/// </summary>
		private readonly PasswordEntry txtPassword;
		private readonly Entry txtPasswordStrength;

		public CredentialModeView(Connection connection) : this(connection, BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/CredentialModeView.cs"))
		{
		}

		/// <summary>
		/// Every Show flag is set to true before LoadCredentialsMode runs, because that method
		/// reads them to build the mode list. Flags a caller changes later take effect on the next
		/// LoadConnectionInControls, which rebuilds the list.
		/// </summary>
		private CredentialModeView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("CredentialModeView"))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			Connection = connection;

			ShowCredentialRepository = true;
			ShowCustomCredentials = true;
			ShowCustomCredentialsDomain = true;
			ShowCustomCredentialsPassword = true;
			ShowCustomCredentialsUser = true;
			ShowAllowCredentialsToToolsAddOn = true;
			ShowDefaultCredentials = true;
			ShowMyPersonalCredentials = true;
			ShowSessionCredentials = true;
			ShowNone = true;
			ShowPrivateVaultCredentials = true;
			ShowPromptCredentials = true;
			ShowSameAsManagement = true;

			txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility")));
			txtPasswordStrength = new PasswordStrengthEntry(builder.GetRawOwnedObject("txtPasswordStrength"), txtPassword);

			// Starts with the None mode selected, so the view has a valid selection before any
			// connection is loaded.
			LoadCredentialsMode(CredentialMode.None);
		}

		/// <summary>
		/// LoadCredentialsMode reads this to decide whether the private-vault restriction applies;
		/// a null value skips that check.
		/// </summary>
		public Connection Connection
		{
			get;
			set;
		}

		public string ConnectionSubType
		{
			get;
			set;
		}

		public ConnectionType ConnectionType
		{
			get;
			set;
		}

		[System.ComponentModel.Category("Contoso")]
		public bool ShowAllowCredentialsToToolsAddOn
		{
			get;
			set;
		}

		[System.ComponentModel.Category("Contoso")]
		public bool ShowCredentialRepository
		{
			get;
			set;
		}

		[System.ComponentModel.Category("Contoso")]
		public bool ShowCustomCredentials
		{
			get;
			set;
		}

		[System.ComponentModel.Category("Contoso")]
		public bool ShowCustomCredentialsDomain
		{
			get;
			set;
		}

		[System.ComponentModel.Category("Contoso")]
		public bool ShowCustomCredentialsPassword
		{
			get;
			set;
		}

		[System.ComponentModel.Category("Contoso")]
		public bool ShowCustomCredentialsUser
		{
			get;
			set;
		}

		[System.ComponentModel.Category("Contoso")]
		public bool ShowDefaultCredentials
		{
			get;
			set;
		}

		[System.ComponentModel.Category("Contoso")]
		public bool ShowMyPersonalCredentials
		{
			get;
			set;
		}

		[System.ComponentModel.Category("Contoso")]
		public bool ShowNone
		{
			get;
			set;
		}

		[System.ComponentModel.Category("Contoso")]
		public bool ShowPrivateVaultCredentials
		{
			get;
			set;
		}

		[System.ComponentModel.Category("Contoso")]
		public bool ShowPromptCredentials
		{
			get;
			set;
		}

		[System.ComponentModel.Category("Contoso")]
		public bool ShowSameAsManagement
		{
			get;
			set;
		}

		[System.ComponentModel.Category("Contoso")]
		public bool ShowSessionCredentials
		{
			get;
			set;
		}

		/// <summary>
		/// An empty value means no group filter; SetControlStates then shows the localized "all"
		/// label instead.
		/// </summary>
		protected String CredentialConnectionGroup
		{
			get;
			set;
		}

		/// <summary>
		/// Yields an ID only in the Credential and PrivateVault modes, and only when a session row
		/// is active and holds a Connection; every other case gives an empty string.
		/// </summary>
		protected String CredentialConnectionID
		{
			get
			{
				if (CurrentCredentialMode == CredentialMode.Credential || CurrentCredentialMode == CredentialMode.PrivateVault)
				{
					TreeIter iSelected;

					if (!cbCredentialSession.GetActiveIter(out iSelected))
					{
						return String.Empty;
					}

					return (storeCredentialSession.GetValue(iSelected, COLUMN_CREDENTIAL_SESSION_VALUE) as Connection)?.ID.ToString() ?? String.Empty;
				}

				return String.Empty;
			}

			// The session store must already be filled, because the setter searches its rows. Null
			// or empty input leaves the selection unchanged.
			set
			{
				if (String.IsNullOrEmpty(value))
				{
					return;
				}

				var found = false;

				storeCredentialSession.Foreach((model, path, iter) =>
				{
					// The comparison ignores case by upper-casing both sides, so a stored
					// lowercase GUID still matches the row's ID text. Returning true stops Foreach
					// at the first match.
					if (((Connection)model.GetValue(iter, COLUMN_CREDENTIAL_SESSION_VALUE)).ID.ToString().ToUpper() == value.ToUpper())
					{
						cbCredentialSession.SetActiveIter(iter);
						found = true;
						return true;
					}

					return false;
				});

				// The saved entry no longer exists among the loaded sessions; the user is warned
				// that the setting will be dropped on save.
				if (!found)
				{
					UIManager.ShowValidationMessage(MsgResources.UnableToFindTheCredentialsSessionForTheToolsThisSettingWillBeLost);
				}
			}
		}

		/// <summary>
		/// The credential connection ID that the dynamic value was chosen for. Comparing it with
		/// CredentialConnectionID shows whether the value is stale after another entry is selected.
		/// </summary>
		protected String CredentialDynamicConnectionID
		{
			get;
			set;
		}

		protected String CredentialDynamicDescription
		{
			get;
			set;
		}

		protected String CredentialDynamicValue
		{
			get;
			set;
		}

		/// <summary>
		/// Falls back to Default when the combo has no active row, for example while it is being
		/// repopulated.
		/// </summary>
		private CredentialMode CurrentCredentialMode
		{
			get
			{
				TreeIter iSelected;

				if (!cbCredentialMode.GetActiveIter(out iSelected))
				{
					return CredentialMode.Default;
				}

				return (CredentialMode)storeCredentialMode.GetValue(iSelected, COLUMN_CREDENTIAL_MODE_VALUE);
			}
		}

		/// <summary>
		/// This mapping is the inverse of the switch in SaveConnectionFromControls, so loading and
		/// then saving keeps the credential source. For example, the PrivateVault source loads as
		/// the Private mode and saves back as PrivateVault. Inherit becomes Default only when
		/// ShowDefaultCredentials is set, and None otherwise.
		/// </summary>
		public void LoadConnectionInControls(CredentialModeInfo modeInfoToLoad)
		{
			var mode = CredentialMode.None;

			switch (modeInfoToLoad.CredentialSource)
			{
				case CredentialSourceMode.Manual:
					mode = CredentialMode.CredentialAndParameter;
					break;
				case CredentialSourceMode.Credential:
					mode = CredentialMode.Credential;
					break;
				case CredentialSourceMode.MyPreferences:
					mode = CredentialMode.MyPreferences;
					break;
				case CredentialSourceMode.Inherit:
					mode = (ShowDefaultCredentials ? CredentialMode.Default : CredentialMode.None);
					break;
				case CredentialSourceMode.None:
					mode = CredentialMode.PromptCredential;
					break;
				case CredentialSourceMode.Session:
					mode = CredentialMode.Session;
					break;
				case CredentialSourceMode.SameAsManagement:
					mode = CredentialMode.SameAsManagement;
					break;
				case CredentialSourceMode.CredentialAndParameter:
					mode = CredentialMode.PrivateVault;
					break;
				case CredentialSourceMode.PrivateVault:
					mode = CredentialMode.Private;
					break;
			}

			LoadCredentialsMode(mode);

			chkAllowCredentialsToToolsAddOn.Active = modeInfoToLoad.AllowCredentialsToToolsAddOn;
			txtUserName.Text = modeInfoToLoad.UserName;
			txtDomain.Text = modeInfoToLoad.Domain;
			txtPassword.Password = modeInfoToLoad.Password;
			chkAlwaysAskPassword.Active = modeInfoToLoad.PromptForCredentials;
			CredentialDynamicValue = modeInfoToLoad.CredentialDynamicValue;
			CredentialDynamicDescription = modeInfoToLoad.CredentialDynamicDescription;
			CredentialDynamicConnectionID = modeInfoToLoad.CredentialConnectionID;
			CredentialConnectionGroup = modeInfoToLoad.CredentialConnectionGroup;
			txtPrivateSearchString.Text = modeInfoToLoad.PrivateVaultSearchString;

			// Reads the mode just selected by LoadCredentialsMode. The PrivateVault mode lists
			// entries from the private engine without the prompt row; the other modes use
			// UIHelper's default list with the prompt row added.
			if (CurrentCredentialMode == CredentialMode.PrivateVault)
			{
				LoadCredentialSessions(PrivateConnectionManager.Engine.CredentialsAndCredentialDataEntries, false);
			}
			else
			{
				LoadCredentialSessions(null, true);
			}

			// Must run after LoadCredentialSessions, since the setter looks the ID up in the
			// freshly filled session store.
			CredentialConnectionID = modeInfoToLoad.CredentialConnectionID;

			SetControlStates();
		}

		/// <summary>
		/// Every string field is blanked first, so only the fields that belong to the selected mode
		/// carry values. PromptForCredentials is written only in the CredentialAndParameter case
		/// and stays unchanged otherwise.
		/// </summary>
		public void SaveConnectionFromControls(ConnectionEditMode connectionEditMode, CredentialModeInfo credentialModeInfo)
		{
			credentialModeInfo.UserName = String.Empty;
			credentialModeInfo.Domain = String.Empty;
			credentialModeInfo.Password = String.Empty;
			credentialModeInfo.CredentialConnectionID = String.Empty;
			credentialModeInfo.CredentialDynamicValue = String.Empty;
			credentialModeInfo.CredentialDynamicDescription = String.Empty;
			credentialModeInfo.CredentialConnectionID = String.Empty;
			credentialModeInfo.CredentialConnectionGroup = String.Empty;
			credentialModeInfo.PrivateVaultSearchString = String.Empty;

			// Discards a dynamic value that was chosen for a different credential entry than the
			// one now selected.
			if (CredentialDynamicConnectionID != CredentialConnectionID)
			{
				CredentialDynamicValue = String.Empty;
				CredentialDynamicDescription = String.Empty;
			}

			// A group applies only when the selected entry's ID equals the empty-GUID text, the
			// same case in which SetControlStates shows the group button.
			if (CredentialConnectionID != Guid.Empty.ToString())
			{
				CredentialConnectionGroup = String.Empty;
			}

			switch (CurrentCredentialMode)
			{
				case CredentialMode.Default:
				case CredentialMode.None:
					credentialModeInfo.CredentialSource = CredentialSourceMode.Inherit;
					break;

				case CredentialMode.SameAsManagement:
					credentialModeInfo.CredentialSource = CredentialSourceMode.SameAsManagement;
					break;

				case CredentialMode.PromptCredential:
					credentialModeInfo.CredentialSource = CredentialSourceMode.None;
					break;

				case CredentialMode.Session:
					credentialModeInfo.CredentialSource = CredentialSourceMode.Session;
					break;

				case CredentialMode.CredentialAndParameter:
					credentialModeInfo.CredentialSource = CredentialSourceMode.Manual;
					credentialModeInfo.UserName = txtUserName.Text;
					credentialModeInfo.Domain = txtDomain.Text;
					// When the password is always asked for, no password is stored, even if one
					// was typed.
					credentialModeInfo.Password = chkAlwaysAskPassword.Active ? String.Empty : txtPassword.Password;
					credentialModeInfo.PromptForCredentials = chkAlwaysAskPassword.Active;
					break;

				case CredentialMode.Credential:
					credentialModeInfo.CredentialSource = CredentialSourceMode.Credential;
					credentialModeInfo.CredentialConnectionID = CredentialConnectionID;
					credentialModeInfo.CredentialDynamicValue = CredentialDynamicValue;
					credentialModeInfo.CredentialDynamicDescription = CredentialDynamicDescription;
					credentialModeInfo.CredentialConnectionGroup = CredentialConnectionGroup;
					break;

				case CredentialMode.Private:
					credentialModeInfo.CredentialSource = CredentialSourceMode.PrivateVault;
					credentialModeInfo.PrivateVaultSearchString = txtPrivateSearchString.Text;
					break;

				case CredentialMode.PrivateVault:
					credentialModeInfo.CredentialSource = CredentialSourceMode.CredentialAndParameter;
					credentialModeInfo.CredentialConnectionID = CredentialConnectionID;
					credentialModeInfo.CredentialDynamicValue = CredentialDynamicValue;
					credentialModeInfo.CredentialDynamicDescription = CredentialDynamicDescription;
					credentialModeInfo.CredentialConnectionGroup = CredentialConnectionGroup;
					break;

				case CredentialMode.MyPreferences:
					credentialModeInfo.CredentialSource = CredentialSourceMode.MyPreferences;
					break;
			}

			credentialModeInfo.AllowCredentialsToToolsAddOn = chkAllowCredentialsToToolsAddOn.Active;
		}

		/// <summary>
		/// Each size group collects the widgets of one option row, so hiding every member hides the
		/// label and the field together. The user, domain and password rows also honor their Show
		/// flags, while the repository row depends only on the mode.
		/// </summary>
		public void SetControlStates()
		{
			var mode = CurrentCredentialMode;

			sgUseCredentialRepository.Widgets.ForEach(widget => widget.Visible = mode == CredentialMode.Credential || mode == CredentialMode.PrivateVault);
			sgUseCustomCredentialsPassword.Widgets.ForEach(widget => widget.Visible = ShowCustomCredentialsPassword && mode == CredentialMode.CredentialAndParameter);
			sgUseCustomCredentialsDomain.Widgets.ForEach(widget => widget.Visible = ShowCustomCredentialsDomain && mode == CredentialMode.CredentialAndParameter);
			sgUseCustomCredentialsUser.Widgets.ForEach(widget => widget.Visible = ShowCustomCredentialsUser && mode == CredentialMode.CredentialAndParameter);
			butMyCredentials.Visible = mode == CredentialMode.MyPreferences;
			sgPrivateSearchString.Widgets.ForEach(widget => widget.Visible = mode == CredentialMode.Private);
			chkAllowCredentialsToToolsAddOn.Visible = ShowAllowCredentialsToToolsAddOn;

			txtPassword.Sensitive = !chkAlwaysAskPassword.Active;
			butCredentialSession.Sensitive = true;
			cbCredentialSession.Sensitive = true;
			butMyCredentials.Sensitive = true;
			chkAllowCredentialsToToolsAddOn.Sensitive = true;

			var connectionId = CredentialConnectionID;

			// The group picker is offered only when the selected entry's ID is the empty-GUID
			// text.
			butCredentialConnectionGroup.Visible = connectionId == Guid.Empty.ToString();

			var group = CredentialConnectionGroup;
			butCredentialConnectionGroup.Label = String.IsNullOrEmpty(group) ? UIResources.lblAll : group;

			// Whether a dynamic value can be browsed depends on the selected entry and on whether
			// it comes from the private vault.
			butCredentialDynamicValue.Visible = CredentialTypeManager.SupportCredentialDynamicValue(connectionId, mode == CredentialMode.PrivateVault);

			// The description is shown, with a clear button, only when the value was chosen for
			// the entry that is selected now; otherwise the default caption returns.
			if (!String.IsNullOrEmpty(CredentialDynamicDescription) && CredentialDynamicConnectionID == connectionId)
			{
				butClearCredentialDynamicValue.Visible = true;
				butCredentialDynamicValue.Label = CredentialDynamicDescription;
			}
			else
			{
				butCredentialDynamicValue.Label = UIResources.butCredentialDynamicValue;
				butClearCredentialDynamicValue.Visible = false;
			}
		}

		/// <summary>
		/// Looks the selected entry up in the private engine or the data source engine. A null
		/// result or a false Result counts as cancel and leaves the current values untouched. On
		/// success the entry's ID is recorded, so the stale check in SaveConnectionFromControls and
		/// SetControlStates sees a match.
		/// </summary>
		protected void BrowseCredentialDynamicParameter(Boolean isPrivate = false)
		{
			var browseResult = CredentialTypeManager.BrowseDynamicValue(new Connection(), isPrivate ? PrivateConnectionManager.Engine.FindConnection(CredentialConnectionID) : EngineCurrencyManager.DataSourceEngine.FindConnection(CredentialConnectionID), CredentialDynamicValue, CredentialDynamicDescription);

			if (browseResult == null || !browseResult.Result)
			{
				return;
			}

			CredentialDynamicValue = browseResult.Value;
			CredentialDynamicDescription = browseResult.Description;
			CredentialDynamicConnectionID = CredentialConnectionID;

			SetControlStates();
		}

		/// <summary>
		/// The window is disposed by the using block whatever the response is; only an OK response
		/// replaces the group. Control states are refreshed either way so the button label reflects
		/// the result.
		/// </summary>
		protected void SelectCredentialConnectionGroup(Button label, Boolean isPrivate = false)
		{
			using (var select = new SelectGroupWindow(false, false, false, true))
			{
				select.LoadConnectionList(CredentialConnectionGroup, isPrivate ? PrivateConnectionManager.Engine.Credentials : EngineCurrencyManager.CurrentUIEngine.Credentials, false, true, true);

				if (select.Run() == (int)ResponseType.Ok)
				{
					CredentialConnectionGroup = select.CurrentGroup;
				}
			}

			SetControlStates();
		}

		private void OnCredentialDynamicValue(object sender, EventArgs args)
		{
			BrowseCredentialDynamicParameter(CurrentCredentialMode == CredentialMode.PrivateVault);
		}

		private void OnCredentialConnectionGroup(object sender, EventArgs args)
		{
			SelectCredentialConnectionGroup(butCredentialConnectionGroup, CurrentCredentialMode == CredentialMode.PrivateVault);
		}

		private void OnClearCredentialDynamicValue(object sender, EventArgs args)
		{
			CredentialDynamicValue = String.Empty;
			CredentialDynamicDescription = String.Empty;
			CredentialDynamicConnectionID = String.Empty;

			SetControlStates();
		}

		/// <summary>
		/// Passes every row's Connection in store order; a row whose value is not a Connection adds
		/// a null entry.
		/// </summary>
		private void OnButCredentialSession(object sender, EventArgs args)
		{
			var connections = new List<Connection>();
			storeCredentialSession.Foreach((model, path, iter) =>
			{
				connections.Add(model.GetValue(iter, COLUMN_CREDENTIAL_SESSION_VALUE) as Connection);
				return false;
			});

			ActionManager.BrowseCredentials(connections.ToArray());
		}

		private void OnButMyCredentials(object sender, EventArgs args)
		{
			ActionManager.EditMyPersonalCredentials();
		}

		/// <summary>
		/// Builds the list of modes for the combo from the Show flags and re-selects selectedValue.
		/// </summary>
		private void LoadCredentialsMode(CredentialMode selectedValue)
		{
			var modes = new List<CredentialMode>();

			if (!ShowNone || ShowDefaultCredentials)
			{
				modes.Add(CredentialMode.None);
			}

			if (!ShowDefaultCredentials)
			{
				modes.Add(CredentialMode.Default);
			}

			if (!ShowPromptCredentials)
			{
				modes.Add(CredentialMode.PromptCredential);
			}

			if (!ShowSessionCredentials)
			{
				modes.Add(CredentialMode.Session);
			}

			if (!ShowCustomCredentials)
			{
				modes.Add(CredentialMode.CredentialAndParameter);
			}

			// The second half of the test applies to a private connection, or to one whose legacy
			// parent is private, and only when the data source settings disallow the credential
			// repository in the private vault.
			if (!ShowCredentialRepository || (Connection != null && (Connection.IsPrivate || (Connection.ParentLegacy != null && Connection.ParentLegacy.IsPrivate)) && !ConnectionManager.DataSourceSettings.AllowCredentialRepositoryInPrivateVault))
			{
				modes.Add(CredentialMode.Credential);
			}

			if (!ShowMyPersonalCredentials)
			{
				modes.Add(CredentialMode.MyPreferences);
			}

			if (!ShowSameAsManagement)
			{
				modes.Add(CredentialMode.SameAsManagement);
			}

			// Both vault modes are added; when ShowPrivateVaultCredentials is set, one is removed
			// depending on PrivateConnectionManager.IsCurrent.
			modes.Add(CredentialMode.PrivateVault);
			modes.Add(CredentialMode.Private);

			if (ShowPrivateVaultCredentials)
			{
				modes.Remove(PrivateConnectionManager.IsCurrent ? CredentialMode.PrivateVault : CredentialMode.Private);
			}

			// The Changed handler is detached so that clearing and refilling the store does not
			// run SetControlStates against a half-built list. The finally block reattaches it even
			// if population throws.
			cbCredentialMode.Changed -= SetControlStates;

			try
			{
				storeCredentialMode.Clear();
				cbCredentialMode.PopulateLocalized(value => value == selectedValue, modes.ToArray());
			}
			finally
			{
				cbCredentialMode.Changed += SetControlStates;
			}
		}

		/// <summary>
		/// Adapts SetControlStates to the combo Changed event signature.
		/// </summary>
		private void SetControlStates(object sender, EventArgs args)
		{
			SetControlStates();
		}

		/// <summary>
		/// Detaches Changed during the reload for the same reason as LoadCredentialsMode. The
		/// detach sits inside the try, so the handler is reattached in every case.
		/// </summary>
		private void LoadCredentialSessions(Connection[] connections = null, Boolean addPromptOnConnection = true)
		{
			try
			{
				cbCredentialSession.Changed -= SetControlStates;
				UIHelper.LoadCredentialSessions(cbCredentialSession, connections, addPromptOnConnection);
			}
			finally
			{
				cbCredentialSession.Changed += SetControlStates;
			}
		}
	}
}
