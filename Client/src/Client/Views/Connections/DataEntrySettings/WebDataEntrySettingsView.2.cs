/*
 * Edits the website settings of a data entry connection: URL, embedded username, domain and
 * password, browser extension behaviour, URL compare type with its optional regular expression,
 * and which credential source supplies the login. The constructor wraps the password widgets, then
 * LoadSettings fills every control from the connection before SetControlStates adjusts visibility,
 * since visibility depends on the combo selections. Changing the credential mode refills the
 * credential list and shows only the controls that mode needs. SaveInConnection writes the
 * controls back, with SaveCredential run last so a chosen credential source blanks the embedded
 * login fields. The equivalent URLs, security questions and advanced settings dialogs write to
 * Connection directly when the user confirms them.
 */
using Client.Helpers;
using Client.Management;
using Client.Reports.Helpers;
using Client.Utils;
using Client.ViewModels.DataEntries;
using Client.ViewModels.FormBuilders;
using Client.ViewModels.FormMenus;
using Client.ViewModels.Messages;
using Client.ViewModels.Providers;
using Client.Views.Browsers;
using Client.Views.Controls;
using Client.Views.Menus;
using Client.Windows;
using Daldevel.Cadeau;
using Daldevel.FormBuilder;
using Daldevel.IdentityModel;
using Daldevel.RemoteDesktopManager.BrowserExtensionLinkerValidators;
using Daldevel.RemoteDesktopManager.BrowserExtensionLinkerValidators.Services;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Cadeau;
using Daldevel.RemoteDesktopManager.FormBuilderService;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Kernel.Messages;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.Cadeau;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Utils;
using Gtk;
using RemoteDesktopManager.Business.DataSources.RDM;
using System;
using Daldevel.RemoteDesktopManager.Rpc.Utils;
using SecureArchiveService = Daldevel.RemoteDesktopManager.FormDataRepositoryService.SecureArchiveService;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;


namespace Client.Views.Connections.DataEntrySettings
{
	[EditorForTypeDescriptor(typeof(DataEntryWebConnectionTypeDescriptor))]
	public class WebDataEntrySettingsView : BaseConnectionSettingsView
	{
		#region Fields

		/// <summary>
		/// Combo models keep the display text in column 0 and the typed value (enum member or
		/// Connection) in column 1, as LoadCredentials shows when it appends rows.
		/// </summary>
		private const int COMBOBOX_COLUMN_VALUE = 1;

		[Builder.Object] private readonly Box boxCreds;
		[Builder.Object] private readonly Label butCredentialDynamicValue;
		[Builder.Object] private readonly Button butEquivalentUrl;
		[Builder.Object] private readonly Button butNavigate;
		[Builder.Object] private readonly Button butSecurityQuestions;
		[Builder.Object] private readonly Button butMoreSettings;
		[Builder.Object] private readonly Button butClearCredentialDynamicValue;
		[Builder.Object] private readonly Button butCredentialSettings;
		[Builder.Object] private readonly ComboBox cbCredentials;
		[Builder.Object] private readonly ComboBox cbCredentialMode;
		[Builder.Object] private readonly ComboBox cbWebBrowserExtensionMode;
		[Builder.Object] private readonly Entry txtUserVaultSearch;
		[Builder.Object] private readonly Entry txtWebsite;
		[Builder.Object] private readonly Entry txtUsername;
		[Builder.Object] private readonly Entry txtDomain;
		[Builder.Object] private readonly ComboBox cbCompareType;
		[Builder.Object] private readonly ListStore compareTypeStore;
		[Builder.Object] private readonly ListStore storeWebBrowserExtensionMode;
		[Builder.Object] private readonly Entry txtRegex;
		[Builder.Object] private readonly SizeGroup sgRegex;
		[Builder.Object] private readonly SizeGroup sgSpecificCred;
		private readonly PasswordEntry txtPassword;
		/// <summary>
		/// Read from the connection in LoadSettings and written back in SaveInConnection; nothing
		/// in this view alters the array in between.
		/// </summary>
		private RecoveryCodeItem[] otpRecoveryCodes = null;
		private bool hasResolvedOTPCodes = false;
		#endregion

		public WebDataEntrySettingsView(Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode)
		{
			new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPasswordVisibility"));
			// TouchConnection ties the password entry to the connection being edited.
			txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), Builder.GetObject("butPasswordVisibility") as Button)
			{
				TouchConnection = Connection
			};
			new PasswordStrengthEntry(Builder.GetRawOwnedObject("txtPasswordStrength"), txtPassword);

			// LoadSettings must run before SetControlStates, because SetControlStates reads the
			// credential mode and credential selections that LoadSettings establishes.
			LoadSettings();
			SetControlStates();
		}

		#region Properties

		/// <summary>
		/// Together with CredentialDynamicValue, set by LoadCredentials from the connection,
		/// replaced by the dynamic value dialog, cleared by the clear button, and saved only for
		/// the Specific and AllUsersPersonalCredentials modes.
		/// </summary>
		private string CredentialDynamicDescription { get; set; }

		private string CredentialDynamicValue { get; set; }

		private CredentialSourceMode CurrentCredentialSourceMode
		{
			get
			{
				// With no active row the mode reads as PromptForCredentials, so callers always get
				// a concrete mode.
				if (!cbCredentialMode.GetActiveIter(out TreeIter iter))
				{
					return CredentialSourceMode.PromptForCredentials;
				}

				return (CredentialSourceMode)cbCredentialMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
			}
		}

		private Connection CurrentCredential
		{
			get
			{
				if (!cbCredentials.GetActiveIter(out TreeIter iter))
				{
					return null;
				}

				// Returns null when nothing is selected or the row's value is not a Connection.
				return cbCredentials.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection;
			}
		}

		private BrowserExtensionLinkerCompareType CurrentCompareType
		{
			get
			{
				if (cbCompareType.GetActiveIter(out TreeIter iter))
				{
					return (BrowserExtensionLinkerCompareType)compareTypeStore?.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

				return BrowserExtensionLinkerCompareType.Default;
			}
		}

		private WebBrowserExtensionMode CurrentWebBrowserExtensionMode
		{
			get
			{
				if (cbWebBrowserExtensionMode.GetActiveIter(out TreeIter iter))
				{
					return (WebBrowserExtensionMode)storeWebBrowserExtensionMode?.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

				return WebBrowserExtensionMode.Default;
			}
			// Selects the first row whose stored mode equals the value; returning true stops the
			// Foreach at that row, and if no row matches the current selection stays unchanged.
			set => storeWebBrowserExtensionMode.Foreach((model, path, iter) =>
			{
				if ((WebBrowserExtensionMode)model.GetValue(iter, COMBOBOX_COLUMN_VALUE) == value)
				{
					cbWebBrowserExtensionMode.SetActiveIter(iter);
					return true;
				}
				return false;
			});
		}

		private string CredentialConnectionID
		{
			get
			{

				// Modes with a fixed identifier return that constant string; None yields an empty
				// string. Specific and any other unlisted mode fall to the default, which is the
				// selected credential's ID, or null when no credential is selected.
				switch (CurrentCredentialSourceMode)
				{
					case CredentialSourceMode.None:
						return string.Empty;
					case CredentialSourceMode.Embedded:
						return "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA";
					case CredentialSourceMode.MyPersonalCredentials:
						return "9F3C3BCF-068A-4927-B996-CA52154CAE3B";
					case CredentialSourceMode.InheritCredentialFromParent:
					case CredentialSourceMode.LocalCredentialRepository:
						return "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF";
					case CredentialSourceMode.AllUsersPersonalCredentials:
						return "245A4245-48E7-4DF5-9C4C-11861D8E1F81";
					case CredentialSourceMode.PromptForCredentials:
						return "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F";
					case CredentialSourceMode.UserVaults:
						return "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC";
					case CredentialSourceMode.PrivilegedAccount:
						return "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE";
					default:
						return CurrentCredential?.ID.ToString();
				}
			}
		}

		/// <summary>
		/// True for both regex compare types; it decides whether txtRegex is saved and whether the
		/// regex widgets are shown.
		/// </summary>
		private bool IsUsingRegex => CurrentCompareType == BrowserExtensionLinkerCompareType.Regex || CurrentCompareType == BrowserExtensionLinkerCompareType.RegexStartsWith;


		#endregion

		#region Methods

		public override bool SaveInConnection(Connection connectionToSave)
		{
			// When the entry has no Website connection type, the login fields and extension mode
			// are reset in the controls first, so the writes below store empty values and the
			// default mode. The username, password and submit element names are cleared as well.
			if (connectionToSave.DataEntry.ConnectionTypeInfos.FirstOrDefault(typeInfo => typeInfo.DataEntryConnectionType == DataEntryConnectionType.Website) == null)
			{
				txtUsername.Text = string.Empty;
				txtDomain.Text = string.Empty;
				txtPassword.Password = string.Empty;

				CurrentWebBrowserExtensionMode = WebBrowserExtensionMode.Default;

				connectionToSave.DataEntry.WebPasswordHtmlElementName = string.Empty;
				connectionToSave.DataEntry.WebUsernameHtmlElementName = string.Empty;
				connectionToSave.DataEntry.WebSubmitHtmlElementName = string.Empty;
			}

			connectionToSave.DataEntry.Url = txtWebsite.Text;
			// Stores the recovery codes exactly as they were loaded.
			connectionToSave.MetaInformation.OTPRecoveryCodes = otpRecoveryCodes;

			connectionToSave.DataEntry.WebUserName = txtUsername.Text;
			connectionToSave.DataEntry.WebDomain = txtDomain.Text;
			connectionToSave.DataEntry.WebPassword = txtPassword.Password;
			connectionToSave.DataEntry.WebBrowserExtensionMode = CurrentWebBrowserExtensionMode;
			// Always set to true on save, so a later load takes the stored extension mode instead
			// of the Autofill fallback used when the flag is off.
			connectionToSave.DataEntry.WebEnableWebBrowserExtension = true;
			// Any regex text is dropped for non-regex compare types, so switching away from a
			// regex type and saving erases it.
			connectionToSave.DataEntry.WebRegularExpression = IsUsingRegex ? txtRegex.Text : String.Empty;

			// Must follow the web login writes above: SaveCredential blanks those fields whenever
			// a credential identifier ends up set, and running it earlier would let them be
			// written back.
			SaveCredential(connectionToSave);

			connectionToSave.DataEntry.BrowserExtensionLinkerCompareTypeWeb = CurrentCompareType;

			return true;
		}

		public override void SetViewOnly()
		{
			base.SetViewOnly();

			// Restores these buttons after the base view disables its controls; navigating does
			// not edit anything, and the dialogs opened by the other three receive IsViewMode.
			butNavigate.Sensitive = true;
			butEquivalentUrl.Sensitive = true;
			butMoreSettings.Sensitive = true;
			butSecurityQuestions.Sensitive = true;
		}

		private void SaveCredential(Connection connectionToSave)
		{
			// All five credential fields are reset first, so values left over from a previously
			// saved mode never survive a mode change.
			connectionToSave.DataEntry.CredentialConnectionID = string.Empty;
			connectionToSave.DataEntry.PersonalConnectionID = string.Empty;
			connectionToSave.DataEntry.CredentialDynamicValue = string.Empty;
			connectionToSave.DataEntry.CredentialDynamicDescription = string.Empty;
			connectionToSave.DataEntry.PrivateVaultSearchString = string.Empty;

			// Modes without a case here (None and any mode not listed) leave
			// CredentialConnectionID empty, and the embedded login is kept.
			switch (CurrentCredentialSourceMode)
			{
				case CredentialSourceMode.Embedded:
					connectionToSave.DataEntry.CredentialConnectionID = "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA";
					break;
				case CredentialSourceMode.MyPersonalCredentials:
					connectionToSave.DataEntry.CredentialConnectionID = "9F3C3BCF-068A-4927-B996-CA52154CAE3B";
					break;
				case CredentialSourceMode.InheritCredentialFromParent:
				case CredentialSourceMode.LocalCredentialRepository:
					connectionToSave.DataEntry.CredentialConnectionID = "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF";
					break;
				case CredentialSourceMode.AllUsersPersonalCredentials:
					connectionToSave.DataEntry.CredentialConnectionID = "245A4245-48E7-4DF5-9C4C-11861D8E1F81";
					// For personal credentials the shared identifier goes in
					// CredentialConnectionID and the chosen personal entry in
					// PersonalConnectionID; with none selected it becomes an empty string.
					connectionToSave.DataEntry.PersonalConnectionID = CurrentCredential?.ID.ToString() ?? string.Empty;
					connectionToSave.DataEntry.CredentialDynamicValue = CredentialDynamicValue;
					connectionToSave.DataEntry.CredentialDynamicDescription = CredentialDynamicDescription;
					break;
				case CredentialSourceMode.PromptForCredentials:
					connectionToSave.DataEntry.CredentialConnectionID = "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F";
					break;
				case CredentialSourceMode.UserVaults:
					connectionToSave.DataEntry.CredentialConnectionID = "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC";
					connectionToSave.DataEntry.PrivateVaultSearchString = txtUserVaultSearch.Text;
					break;
				case CredentialSourceMode.Specific:
					// Uses the getter, so this is the selected credential's ID, or null when none
					// is selected, which also skips the clearing below.
					connectionToSave.DataEntry.CredentialConnectionID = CredentialConnectionID;
					connectionToSave.DataEntry.CredentialDynamicValue = CredentialDynamicValue;
					connectionToSave.DataEntry.CredentialDynamicDescription = CredentialDynamicDescription;
					break;
				case CredentialSourceMode.MyPrivilegedAccounts:
					connectionToSave.DataEntry.CredentialConnectionID = "0BCD4B51-1E29-4FCF-9B01-15684E1FA033";
					break;
			}
			// Example: Specific with a credential selected gives a non-empty ID, so the embedded
			// username, domain and password are blanked; Prompt also sets an ID and blanks them;
			// None leaves them as typed.
			if (!string.IsNullOrEmpty(connectionToSave.DataEntry.CredentialConnectionID))
			{
				connectionToSave.DataEntry.WebUserName = string.Empty;
				connectionToSave.DataEntry.WebDomain = string.Empty;
				connectionToSave.DataEntry.WebPassword = string.Empty;
			}
		}

		private void LoadCredentials()
		{
			CredentialSourceMode credMode = CurrentCredentialSourceMode;

			(cbCredentials.Model as ListStore)?.Clear();


			// Specific lists every available credential; the other list-based mode,
			// AllUsersPersonalCredentials, lists personal credentials.
			List<Connection> credentials = credMode == CredentialSourceMode.Specific ? UIHelper.GetAvailableCredentials() : UIHelper.GetAvailablePersonalCredentials();

			Predicate<Connection> isCredentialMatching;
			// Personal-credential mode matches against the saved PersonalConnectionID; every other
			// mode matches against CredentialConnectionID.
			if (credMode == CredentialSourceMode.AllUsersPersonalCredentials)
				isCredentialMatching = cred => cred.ID.ToString() == Connection.DataEntry.PersonalConnectionID;
			else
				isCredentialMatching = cred => cred.ID.ToString() == Connection.DataEntry.CredentialConnectionID;

			// The first row is selected so something is always active, then each later matching
			// row takes over. Example: for rows A, B, C with B saved, A becomes active and then B;
			// with no match A stays.
			var isFirst = true;
			foreach (Connection credential in credentials)
			{
				TreeIter? credIter = (cbCredentials.Model as ListStore)?.AppendValues(credential.GetNameFull(), credential);

				if (isFirst || isCredentialMatching(credential))
				{
					// TreeIter.Zero is passed only when the model is not a ListStore and no row
					// was appended.
					cbCredentials.SetActiveIter(credIter ?? TreeIter.Zero);
					isFirst = false;
				}
			}

			// Reloads the saved dynamic value every time the list is rebuilt, so changing the mode
			// discards an unsaved dynamic value choice.
			CredentialDynamicValue = Connection.DataEntry.CredentialDynamicValue;
			CredentialDynamicDescription = Connection.DataEntry.CredentialDynamicDescription;
		}

		private void LoadSettings()
		{
			var credModes = new List<CredentialSourceMode>();

			// Each mode is added to credModes when its feature is not allowed or not supported for
			// the current data source or connection; the list is then passed to PopulateLocalized
			// with the mode combo.
			if (!Engine.DataSourceSettings.AllowEmbeddedCredentialSourceMode || !Engine.DataSource.SupportEmbeddedCredentials)
			{
				credModes.Add(CredentialSourceMode.Embedded);
			}

			if (!LicenseManager.HasValidPAMLicense(Engine.DataSource, out _, null))
			{
				credModes.Add(CredentialSourceMode.PrivilegedAccount);
			}

			if (!Engine.DataSource.SupportMyPersonalCredentials)
			{
				credModes.Add(CredentialSourceMode.MyPersonalCredentials);
			}

			credModes.Add(CredentialSourceMode.InheritCredentialFromParent);
			credModes.Add(CredentialSourceMode.VaultQuery);
			credModes.Add(CredentialSourceMode.VaultQueryByName);
			credModes.Add(CredentialSourceMode.GPMPassword);
			credModes.Add(CredentialSourceMode.Unknown);
			credModes.Add(CredentialSourceMode.PrivilegedAccount);

			if (Connection.IsPrivate || !PrivateConnectionManager.IsSupported())
			{
				credModes.Add(CredentialSourceMode.UserVaults);
			}

			// Applies when the connection itself or its parent is private and the data source
			// settings do not allow credential repositories in the private vault.
			if (Connection.IsPrivate || Connection.ParentLegacy != null && Connection.ParentLegacy.IsPrivate)
			{
				if (!Engine.DataSourceSettings.AllowCredentialRepositoryInPrivateVault)
				{
					credModes.Add(CredentialSourceMode.Specific);
				}
			}

			if (!Connection.IsPrivate)
			{
				credModes.Add(CredentialSourceMode.AllUsersPersonalCredentials);
			}

			// The saved identifier is mapped back to a mode, and that mode's row becomes active in
			// the combo.
			var credMode = GetCredentialSource(Connection.DataEntry.CredentialConnectionID);

			cbCredentialMode.PopulateLocalized(value => value == credMode, credModes.ToArray());

			txtWebsite.Text = Connection.DataEntry.Url;
			otpRecoveryCodes = Connection.MetaInformation.OTPRecoveryCodes;
			txtUsername.Text = Connection.DataEntry.WebUserName;
			txtDomain.Text = Connection.DataEntry.WebDomain;
			txtPassword.Password = Connection.DataEntry.WebPassword;
			// With the extension flag off, Autofill is preselected and the stored extension mode
			// is ignored.
			if (!Connection.DataEntry.WebEnableWebBrowserExtension)
			{
				cbWebBrowserExtensionMode.PopulateLocalized<WebBrowserExtensionMode>(value => value == WebBrowserExtensionMode.Autofill);
			}
			else
			{
				cbWebBrowserExtensionMode.PopulateLocalized<WebBrowserExtensionMode>(value => value == Connection.DataEntry.WebBrowserExtensionMode);
			}

			// Null search strings become empty so the entry always gets a string.
			txtUserVaultSearch.Text = Connection.DataEntry.PrivateVaultSearchString ?? string.Empty;

			// compare types
			cbCompareType.PopulateLocalized<BrowserExtensionLinkerCompareType>(value => value == Connection.DataEntry.BrowserExtensionLinkerCompareTypeWeb);
			txtRegex.Text = Connection.DataEntry.WebRegularExpression;
		}

		private void BrowseCredentials()
		{
			// The picker shows data source credentials in Specific mode and private vault
			// credentials otherwise.
			var credential = ActionManager.BrowseCredentials(CurrentCredentialSourceMode == CredentialSourceMode.Specific ? EngineCurrencyManager.DataSourceEngine.CredentialsAndCredentialDataEntries : EngineCurrencyManager.PrivateVaultEngine.CredentialsAndCredentialDataEntries);

			if (credential != null)
			{

				if (cbCredentials.Model is not ListStore store)
				{
					return;
				}

				// Choosing the credential that is already active changes nothing and raises no
				// change event.
				if (cbCredentials.GetActiveIter(out var iter) && credential.ID == ((Connection)store.GetValue(iter, COMBOBOX_COLUMN_VALUE)).ID)
				{
					return;
				}

				// Walks the rows by index until IterNthChild fails; a credential that is not in
				// the list leaves the selection unchanged.
				for (var i = 0; store.IterNthChild(out iter, i); i++)
				{
					if (credential.ID == ((Connection)store.GetValue(iter, COMBOBOX_COLUMN_VALUE)).ID)
					{
						cbCredentials.SetActiveIter(iter);
						return;
					}
				}
			}
		}

		private void SetControlStates()
		{
			// The clear button starts hidden and is shown again further down only when a dynamic
			// description exists for a matching credential type.
			butClearCredentialDynamicValue.Visible = false;
			var mode = CurrentCredentialSourceMode;
			// Widgets in sgSpecificCred are visible only in the None mode.
			sgSpecificCred.Widgets.ForEach(widget => widget.Visible = mode == CredentialSourceMode.None);
			// With no credential selected the method stops here, leaving the dynamic value link as
			// it was; OnCredentialModeChanged hides it before calling this.
			if (CurrentCredential == null)
				return;

			// The dynamic value link applies only to a Specific credential whose type supports
			// dynamic values, or to a personal credential checked with the personal flag set.
			bool isCredentialTypeMatching = (mode == CredentialSourceMode.Specific && CredentialTypeManager.SupportCredentialDynamicValue(CredentialConnectionID, false)) ||
											(mode == CredentialSourceMode.AllUsersPersonalCredentials && CredentialTypeManager.SupportCredentialDynamicValue(CurrentCredential.ID.ToString(), true));

			butCredentialDynamicValue.Visible = isCredentialTypeMatching;
			string txtButCredentialDynamicValue = UIResources.butCredentialDynamicValue;

			if (!String.IsNullOrEmpty(CredentialDynamicDescription) && isCredentialTypeMatching)
			{
				// The description is escaped because it is inserted into label markup below; an
				// unescaped character such as an ampersand or angle bracket would break the
				// markup.
				txtButCredentialDynamicValue = System.Security.SecurityElement.Escape(CredentialDynamicDescription);
				butClearCredentialDynamicValue.Visible = true;
			}

			// The markup makes the label render as a link; clicking it is handled by
			// OnCredentialDynamicParameter.
			butCredentialDynamicValue.Markup = "<a href=\"dummy\">" + txtButCredentialDynamicValue + "</a>";
		}

		#endregion Methods

		#region Event functions

		private void OnPasswordGenerator(object sender, EventArgs args)
		{
			var password = UIManager.ShowPasswordGenerator(true);
			// An empty or null result from the generator keeps the current password.
			txtPassword.Password = !string.IsNullOrEmpty(password) ? password : txtPassword.Password;
		}

		private void OnCredentialModeChanged(object sender, EventArgs args)
		{
			var mode = CurrentCredentialSourceMode;
			// The credential list is shown only for the two list-based modes and the vault search
			// entry only for UserVaults; boxCreds is shown when either is visible.
			cbCredentials.Visible = mode == CredentialSourceMode.Specific || mode == CredentialSourceMode.AllUsersPersonalCredentials;
			txtUserVaultSearch.Visible = (mode == CredentialSourceMode.UserVaults);
			butCredentialSettings.Visible = mode == CredentialSourceMode.Specific || mode == CredentialSourceMode.Embedded || mode == CredentialSourceMode.MyPersonalCredentials || mode == CredentialSourceMode.AllUsersPersonalCredentials || mode == CredentialSourceMode.MyPrivilegedAccounts;
			butCredentialDynamicValue.Visible = false;
			boxCreds.Visible = cbCredentials.Visible || txtUserVaultSearch.Visible;

			// The list is rebuilt only for modes that use it, then control states are recalculated
			// for the new mode.
			if (mode == CredentialSourceMode.Specific || mode == CredentialSourceMode.AllUsersPersonalCredentials)
				LoadCredentials();

			SetControlStates();
		}

		private void OnCredentialChanged(object sender, EventArgs args)
		{
			SetControlStates();
		}

		private void OnCredentialSettings(object sender, EventArgs args)
		{
			switch (CurrentCredentialSourceMode)
			{
				case CredentialSourceMode.Specific:
				case CredentialSourceMode.AllUsersPersonalCredentials:
					BrowseCredentials();
					break;
				case CredentialSourceMode.Embedded:
					EditEmbeddedCredentialEntry();
					break;
				case CredentialSourceMode.MyPersonalCredentials:
					ActionManager.EditMyPersonalCredentials();
					break;
				case CredentialSourceMode.MyPrivilegedAccounts:
					ActionManager.EditMyPrivilegedAccount();
					break;
			}
		}

		/// <summary>
		/// ConnectBefore runs this handler ahead of the label's default link handling, and setting
		/// RetVal to true marks the link as handled, so the default handling does not open the
		/// href.
		/// </summary>
		[GLib.ConnectBefore]
		private void OnCredentialDynamicParameter(object sender, ActivateLinkArgs args)
		{
			args.RetVal = true;
			CredentialDynamicParameterBrowseResult result;
			// In personal-credential mode the selected credential is looked up in the private
			// vault engine; otherwise CredentialConnectionID is looked up in the data source
			// engine.
			if (CredentialConnectionID == "245A4245-48E7-4DF5-9C4C-11861D8E1F81")
				result = CredentialTypeManager.BrowseDynamicValue(Connection, EngineCurrencyManager.PrivateVaultEngine.FindConnection(CurrentCredential?.ID.ToString() ?? String.Empty), CredentialDynamicValue, CredentialDynamicDescription);
			else
				result = CredentialTypeManager.BrowseDynamicValue(Connection, EngineCurrencyManager.DataSourceEngine.FindConnection(CredentialConnectionID), CredentialDynamicValue, CredentialDynamicDescription);

			// A cancelled or failed browse keeps the current dynamic value and description.
			if (result == null || !result.Result)
				return;

			CredentialDynamicValue = result.Value;
			CredentialDynamicDescription = result.Description;
			SetControlStates();
		}

		private void OnClearCredentialDynamicValue(object sender, EventArgs args)
		{
			CredentialDynamicValue = string.Empty;
			CredentialDynamicDescription = string.Empty;
			SetControlStates();
		}

		private void OnVisitWebsite(object sender, EventArgs args)
		{
			WebBrowserService.OpenBrowser(txtWebsite.Text);
		}

		private void OnEquivalentUrls(object sender, EventArgs args)
		{
			// Edits Connection directly and copies the items back only when the dialog returns Ok;
			// the dialog is disposed either way.
			var w = new EquivalentUrlsWindow(Connection.DataEntry.EquivalentUrlItems, IsViewMode);

			var response = w.Run();

			if (response == (int)ResponseType.Ok)
				Connection.DataEntry.EquivalentUrlItems = w.EquivalentUrlItems;

			w.Dispose();
		}

		private void OnSecurityQuestions(object sender, EventArgs args)
		{
			var w = new WebDataEntrySecurityQuestionsWindow(Connection, IsViewMode);
			w.Run();
			w.Dispose();
		}

		private void OnMoreSettings(object sender, EventArgs args)
		{
			// When the PrivateSession flag is set the dialog opens with Enable, whatever
			// PrivateSessionMode holds.
			var w = new WebAdvancedSettingsWindow(txtWebsite.Text, Connection, IsViewMode)
			{
				CustomControlItems = Connection.DataEntry.CustomAutoFillHtmlItems,
				WebBrowser = Connection.DataEntry.WebBrowserApplication,
				PrivateSessionMode = Connection.DataEntry.PrivateSession ? WebPrivateSessionMode.Enable : Connection.DataEntry.PrivateSessionMode,
				FormID = Connection.DataEntry.WebFormIdHtmlElementName,
				Username = Connection.DataEntry.WebUsernameHtmlElementName,
				Domain = Connection.DataEntry.WebDomainHtmlElementName,
				Password = Connection.DataEntry.WebPasswordHtmlElementName,
				OneTimePassword = Connection.DataEntry.WebOTPHtmlElementName,
				Submit = Connection.DataEntry.WebSubmitHtmlElementName
			};

			var response = w.Run();

			if (response == (int)ResponseType.Ok)
			{
				Connection.DataEntry.WebBrowserApplication = w.WebBrowser;
				Connection.DataEntry.PrivateSessionMode = w.PrivateSessionMode;
				Connection.DataEntry.WebFormIdHtmlElementName = w.FormID;
				Connection.DataEntry.WebUsernameHtmlElementName = w.Username;
				Connection.DataEntry.WebDomainHtmlElementName = w.Domain;
				Connection.DataEntry.WebPasswordHtmlElementName = w.Password;
				Connection.DataEntry.WebOTPHtmlElementName = w.OneTimePassword;
				Connection.DataEntry.WebSubmitHtmlElementName = w.Submit;
				Connection.DataEntry.CustomAutoFillHtmlItems = w.CustomControlItems;

				// Cleared on Ok so that only PrivateSessionMode decides the private session from
				// now on.
				Connection.DataEntry.PrivateSession = false;
			}

			w.Dispose();
		}
		/// <summary>
		/// Hides or shows a single regex widget according to the current compare type.
		/// </summary>
		private void UpdateRegexWidgetVisibility(Widget widget)
		{
			widget.Visible = IsUsingRegex;
		}

		#endregion Event functions
	}
}
