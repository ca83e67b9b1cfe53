/*
 * Edits the web data-entry settings of a connection in a GTK form: website, embedded username,
 * domain and password, credential source, browser-extension mode and URL compare type. The
 * constructor binds the password controls, LoadSettings fills the combos and entries from
 * Connection, and SetControlStates shows or hides controls to match the current selections. The
 * change handlers re-run SetControlStates, and the credential handlers keep CredentialDynamicValue
 * and CredentialDynamicDescription as pending state until a save. SaveInConnection copies the
 * controls into a target connection, and SaveCredential turns the chosen source mode into
 * identifier fields. The dialog handlers near the end write their results straight into
 * Connection, not into the save target.
 */
using Client.Helpers;
using Client.Utils;
using Client.Views.Connections.DataEntrySettings;
using Client.ViewModels.Controls;
using Client.Views.Controls;
using Client.Views.MyAccountSettings.Credentials;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using GLib;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;
using System.Collections.Generic;
using System.Linq;
using Window = Gtk.Window;

namespace Client.Views.Connections.DataEntrySettings
{
    using UIHelper = Client.Helpers.UIHelper;

    /// <summary>
    /// A settings form for web data entries, built on BaseConnectionSettingsView, whose widgets
    /// come from the builder; it reads from and writes to the connection fields listed in
    /// LoadSettings and SaveInConnection.
    /// </summary>
    [EditorForTypeDescriptor(typeof(DataEntryWebConnectionTypeDescriptor))]
    public class WebDataEntrySettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Every combo model read here keeps the enum value or Connection object for a row in
        /// column 1, so all getters and the Foreach lookup read that column.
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

        /// <summary>
        /// Strength meter that follows txtPassword once the constructor sets its PasswordEntry.
        /// </summary>
        [Builder.Object] private readonly PasswordStrength txtPasswordStrength;

        /// <summary>
        /// Built by hand in the constructor rather than by the builder, because it wraps two raw
        /// builder objects and needs TouchConnection set.
        /// </summary>
        private readonly Controls.PasswordEntry txtPassword;

        /// <summary>
        /// Read from MetaInformation in LoadSettings and written back in SaveInConnection; none of
        /// the shown code changes it in between.
        /// </summary>
        private RecoveryCodeItem[] otpRecoveryCodes;
        private bool hasResolvedOTPCodes;

        /// <summary>
        /// Pending dynamic-value label chosen in OnCredentialDynamicParameter; SetControlStates
        /// shows it as the link text and SaveCredential stores it only in Browse or personal domain
        /// mode.
        /// </summary>
        private string CredentialDynamicDescription { get; set; }

        /// <summary>
        /// Pending dynamic value, filled from the connection by LoadCredentials, set by the browse
        /// dialog or cleared by the clear button.
        /// </summary>
        private string CredentialDynamicValue { get; set; }

        public WebDataEntrySettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode)
            : base(engine, connection, connectionEditMode)
        {
            // Wraps the builder's visibility button before the password entry is created on the
            // same raw object.
            var visibilityButton = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPasswordVisibility"));
            txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), Builder.GetObject("butPasswordVisibility") as Button) {TouchConnection = Connection};
            txtPasswordStrength.PasswordEntry = txtPassword;

            // LoadSettings must run first: SetControlStates reads the active rows of the combos it
            // fills, and with no rows it would see the Inherited and null defaults.
            LoadSettings();
            SetControlStates();
        }

        /// <summary>
        /// Always returns true, so callers never see a failed save from this view.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            // With no Browsing type info on the target, the embedded login and HTML element names
            // are blanked; the controls are cleared too, so the copies below save empty strings.
            if (connectionToSave.DataEntry.ConnectionTypeInfos.FirstOrDefault(typeInfo => typeInfo.DataEntryConnectionType == DataEntryConnectionType.Browsing) == null)
            {
                txtUsername.Text = string.Empty;
                txtDomain.Text = string.Empty;
                txtPassword.Password = string.Empty;
                // Resetting to Normal here makes EnableWebBrowserExtension below come out true for
                // entries without browsing.
                CurrentWebBrowserExtensionMode = WebBrowserExtensionMode.Normal;

                connectionToSave.DataEntry.WebPasswordHtmlElementName = string.Empty;
                connectionToSave.DataEntry.WebUsernameHtmlElementName = string.Empty;
                connectionToSave.DataEntry.WebSubmitHtmlElementName = string.Empty;
            }

            // Values are copied from the controls, so the blanking above wins over anything typed.
            connectionToSave.DataEntry.Url = txtWebsite.Text;
            connectionToSave.MetaInformation.OTPRecoveryCodes = otpRecoveryCodes;

            connectionToSave.DataEntry.WebUserName = txtUsername.Text;
            connectionToSave.DataEntry.WebDomain = txtDomain.Text;
            connectionToSave.DataEntry.WebPassword = txtPassword.Password;

            // Only the Disabled choice turns the extension off; every other mode stores true.
            connectionToSave.DataEntry.EnableWebBrowserExtension = CurrentWebBrowserExtensionMode != WebBrowserExtensionMode.Disabled;
            // Always true on save; a disabled extension is carried by EnableWebBrowserExtension
            // instead. On load, a false value is still shown as Disabled, which keeps entries
            // saved before this flag existed working.
            connectionToSave.DataEntry.WebEnableWebBrowserExtension = true;

            // Careful: Must be set after WebBrowserExtensionMode is set to Normal otherwise it will be
            // automatically set to "MatchWindowAndUrl" ;(
            connectionToSave.DataEntry.WebRegularExpression = IsUsingRegex ? txtRegex.Text : string.Empty;

            // Runs after the embedded login is copied because it may blank those same three fields
            // again when a credential identifier is set.
            SaveCredential(connectionToSave);

            // Saved last; CurrentCompareType falls back to MatchHostname when no row is active.
            connectionToSave.DataEntry.BrowserExtensionLinkerCompareTypeWeb = CurrentCompareType;

            return true;
        }

        /// <summary>
        /// The base makes the form read-only; these four buttons are turned back on since they only
        /// open the site or windows that receive IsViewMode themselves.
        /// </summary>
        public override void SetViewOnly()
        {
            base.SetViewOnly();

            butNavigate.Sensitive = true;
            butEquivalentUrl.Sensitive = true;
            butMoreSettings.Sensitive = true;
            butSecurityQuestions.Sensitive = true;
        }

        private CredentialSourceMode CurrentCredentialSourceMode
        {
            get
            {
                // No active row yields Inherited, matching the default used when nothing has been
                // chosen.
                return cbCredentialMode.GetActiveIter(out var iter) ? (CredentialSourceMode)cbCredentialMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : CredentialSourceMode.Inherited;
            }
        }

        private Connection CurrentCredential 
        {
            get
            {
                // Null when no row is active or the row holds no Connection, which callers treat
                // as no credential picked.
                return cbCredentials.GetActiveIter(out var iter) ? cbCredentials.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection : null;
            }
        }

        private BrowserExtensionLinkerCompareType CurrentCompareType
        {
            // Reads through compareTypeStore rather than the combo model; no active row gives
            // MatchHostname.
            get { return cbCompareType.GetActiveIter(out var iter) ? (BrowserExtensionLinkerCompareType)compareTypeStore?.GetValue(iter, COMBOBOX_COLUMN_VALUE) : BrowserExtensionLinkerCompareType.MatchHostname; }
        }

        private WebBrowserExtensionMode CurrentWebBrowserExtensionMode
        {
            // Default without an active row is Normal.
            get { return cbWebBrowserExtensionMode.GetActiveIter(out var iter) ? (WebBrowserExtensionMode)storeWebBrowserExtensionMode?.GetValue(iter, COMBOBOX_COLUMN_VALUE) : WebBrowserExtensionMode.Normal; }
            // Walks the store rows and activates the first whose value equals the one given;
            // returning true stops the walk, and with no match the active row is left as it was.
            set { storeWebBrowserExtensionMode.Foreach((model, path, iter) => { if ((WebBrowserExtensionMode)model.GetValue(iter, COMBOBOX_COLUMN_VALUE) == value) { cbWebBrowserExtensionMode.SetActiveIter(iter); return true; } return false; }); }
        }

        /// <summary>
        /// Maps the chosen source mode to the identifier stored for it; Embedded gives an empty
        /// string, each listed special mode gives its own fixed identifier string, and any other
        /// mode, such as Browse or PrivilegedAccount, uses the selected credential's ID, or null
        /// when none is selected.
        /// </summary>
        private string CredentialConnectionID
        {
            get
            {
                switch (CurrentCredentialSourceMode)
                {
                    case CredentialSourceMode.Embedded:
                        return string.Empty;
                    case CredentialSourceMode.ToBeDefined:
                        return "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA";
                    case CredentialSourceMode.CurrentUser:
                        return "9F3C3BCF-068A-4927-B996-CA52154CAE3B";
                    case CredentialSourceMode.DomainCredentails:
                    case CredentialSourceMode.LocalMachineCredentials:
                        return "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF";
                    case CredentialSourceMode.CurrentUserMyPersonalDomainCredentials:
                        return "245A4245-48E7-4DF5-9C4C-11861D8E1F81";
                    case CredentialSourceMode.Inherited:
                        return "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F";
                    case CredentialSourceMode.PrivateVaultBrowser:
                       return "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC";
                    case CredentialSourceMode.NotFromPassword:
                        return "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE";
                    default:
                        var connection = CurrentCredential;
                        return connection?.ID.ToString();
                }
            }
        }

        /// <summary>
        /// True only for the two regex compare types; SaveInConnection stores the regex text just
        /// in that case and an empty string otherwise.
        /// </summary>
        private bool IsUsingRegex => CurrentCompareType == BrowserExtensionLinkerCompareType.RegexUrl || CurrentCompareType == BrowserExtensionLinkerCompareType.RegexUrlAndUsername;

        /// <summary>
        /// Writes the credential fields for the chosen source mode into the target connection.
        /// </summary>
        private void SaveCredential(Connection connectionToSave)
        {
            // All five fields are cleared first so values from a mode used before do not linger;
            // each case then sets only what its mode needs.
            connectionToSave.DataEntry.CredentialConnectionID = string.Empty;
            connectionToSave.DataEntry.PersonalConnectionID = string.Empty;
            connectionToSave.DataEntry.CredentialDynamicValue = string.Empty;
            connectionToSave.DataEntry.CredentialDynamicDescription = string.Empty;
            connectionToSave.DataEntry.PrivateVaultSearchString = string.Empty;

            // Embedded has no case, so its CredentialConnectionID stays empty and the embedded
            // login is kept.
            switch (CurrentCredentialSourceMode)
            {
                case CredentialSourceMode.ToBeDefined:
                    connectionToSave.DataEntry.CredentialConnectionID = "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA";
                    break;
                case CredentialSourceMode.CurrentUser:
                    connectionToSave.DataEntry.CredentialConnectionID = "9F3C3BCF-068A-4927-B996-CA52154CAE3B";
                    break;
                case CredentialSourceMode.DomainCredentails:
                case CredentialSourceMode.LocalMachineCredentials:
                    connectionToSave.DataEntry.CredentialConnectionID = "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF";
                    break;
                case CredentialSourceMode.CurrentUserMyPersonalDomainCredentials:
                    connectionToSave.DataEntry.CredentialConnectionID = "245A4245-48E7-4DF5-9C4C-11861D8E1F81";
                    connectionToSave.DataEntry.PersonalConnectionID = CurrentCredential?.ID.ToString() ?? string.Empty;
                    connectionToSave.DataEntry.CredentialDynamicValue = CredentialDynamicValue;
                    connectionToSave.DataEntry.CredentialDynamicDescription = CredentialDynamicDescription;
                    break;
                case CredentialSourceMode.Inherited:
                    connectionToSave.DataEntry.CredentialConnectionID = "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F";
                    break;
                case CredentialSourceMode.PrivateVaultBrowser:
                    connectionToSave.DataEntry.CredentialConnectionID = "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC";
                    connectionToSave.DataEntry.PrivateVaultSearchString = txtUserVaultSearch.Text;
                    break;
                // Goes through the CredentialConnectionID getter, which in Browse mode yields the
                // selected credential's ID; with no selection that is null, so the embedded login
                // survives the check below.
                case CredentialSourceMode.Browse:
                    connectionToSave.DataEntry.CredentialConnectionID = CredentialConnectionID;
                    connectionToSave.DataEntry.CredentialDynamicValue = CredentialDynamicValue;
                    connectionToSave.DataEntry.CredentialDynamicDescription = CredentialDynamicDescription;
                    break;
                case CredentialSourceMode.PrivilegedAccount:
                    connectionToSave.DataEntry.CredentialConnectionID = "0BCD4B51-1E29-4FCF-9B01-15684E1FA033";
                    break;
            }

            // Any non-empty identifier means the login comes from elsewhere, so the embedded
            // username, domain and password are blanked; for example PrivateVaultBrowser sets its
            // identifier and wipes all three.
            if (!string.IsNullOrEmpty(connectionToSave.DataEntry.CredentialConnectionID))
            {
                connectionToSave.DataEntry.WebUserName = string.Empty;
                connectionToSave.DataEntry.WebDomain = string.Empty;
                connectionToSave.DataEntry.WebPassword = string.Empty;
            }
        }

        /// <summary>
        /// Fills cbCredentials for the current mode and selects the row matching the stored
        /// identifier.
        /// </summary>
        private void LoadCredentials()
        {
            var credentialMode = CurrentCredentialSourceMode;
            // Browse lists credentials from Engine, while the personal domain mode lists the user
            // engine's credentials and credential entries.
            if (credentialMode == CredentialSourceMode.Browse)
            {
                UIHelper.LoadCredentialSessions(Engine, cbCredentials);
            }
            else
            {
                UIHelper.LoadCredentialSessions(Engine.UserEngine, cbCredentials, Engine.UserEngine.CredentialsAndCredentialDataEntries);
            }
            Predicate<Connection> what;
            // If this is a password grab form an embedding password we need the personalconnectionid to get the password
            if (credentialMode == CredentialSourceMode.CurrentUserMyPersonalDomainCredentials)
            {
                // In this mode the chosen entry is kept in PersonalConnectionID, since
                // CredentialConnectionID holds the mode's fixed identifier.
                what = cred => cred.ID.ToString() == Connection.DataEntry.PersonalConnectionID;
            }
            else
            {
                what = cred => cred.ID.ToString() == Connection.DataEntry.CredentialConnectionID;
            }

            cbCredentials.SelectValue(what);

            // Reloads the stored dynamic value each time, so an unsaved pick is replaced whenever
            // the mode is switched back to a list mode.
            CredentialDynamicValue = Connection.DataEntry.CredentialDynamicValue;
            CredentialDynamicDescription = Connection.DataEntry.CredentialDynamicDescription;
        }

        /// <summary>
        /// Fills every control from Connection; ends without touching visibility, which is left to
        /// SetControlStates.
        /// </summary>
        private void LoadSettings()
        {
            // Starts from the default mode list, then removes modes this entry may not use.
            var credentialSourceModes = CredentialTypeManager.CreateCredentialSourceModeDefault(false);
            credentialSourceModes.Remove(CredentialSourceMode.NotFromPassword);

            // The private vault browser is hidden for private entries and when the engine does not
            // support private connections.
            if (Connection.IsPrivate || !PrivateConnectionManager.IsSupported((Engine)))
            {
                credentialSourceModes.Remove(CredentialSourceMode.PrivateVaultBrowser);
            }

            // In a private entry, or one whose legacy parent is private, Browse stays only if the
            // data source allows credential repositories in the private vault.
            if (Connection.IsPrivate || (Connection.ParentLegacy != null && Connection.ParentLegacy.IsPrivate))
            {
                if (!ConnectionManager.DataSourceSettings.AllowCredentialRepositoryInPrivateVault)
                {
                    credentialSourceModes.Remove(CredentialSourceMode.Browse);
                }
            }

            // The personal domain mode is kept only for private entries.
            if (!Connection.IsPrivate)
            {
                credentialSourceModes.Remove(CredentialSourceMode.CurrentUserMyPersonalDomainCredentials);
            }

            // The stored identifier picks the mode to preselect; the combo shows only modes left
            // in the filtered list.
            var credMode = GetCredentialSource(Connection.DataEntry.CredentialConnectionID, null);
            cbCredentialMode.PopulateLocalizedFromList(credentialSourceModes, value => value == credMode);

            txtWebsite.Text = Connection.DataEntry.Url;
            otpRecoveryCodes = Connection.MetaInformation.OTPRecoveryCodes;
            txtUsername.Text = Connection.DataEntry.WebUserName;
            txtDomain.Text = Connection.DataEntry.WebDomain;
            txtPassword.Password = Connection.DataEntry.WebPassword;

            if (!Connection.DataEntry.WebEnableWebBrowserExtension)
            {
                // well before, WebEnableWebBrowserExtension don't exist and it's true by default interface side. So to keep backward compatibility.
                cbWebBrowserExtensionMode.PopulateLocalized<WebBrowserExtensionMode>(value => value == WebBrowserExtensionMode.Disabled);
            }
            else
            {
                // Other entries show the mode that ConnectionTypeService derives from the data
                // entry.
                cbWebBrowserExtensionMode.PopulateLocalized<WebBrowserExtensionMode>(value => value == ConnectionTypeService.GetWebBrowserExtensionMode(Connection.DataEntry));
            }

            // A null search string shows as empty.
            txtUserVaultSearch.Text = Connection.DataEntry.PrivateVaultSearchString ?? string.Empty;
            cbCompareType.PopulateLocalized<BrowserExtensionLinkerCompareType>(value => value == Connection.DataEntry.BrowserExtensionLinkerCompareTypeWeb);
            txtRegex.Text = Connection.DataEntry.WebRegularExpression;
        }

        /// <summary>
        /// Opens the credential picker and selects the picked credential in cbCredentials.
        /// </summary>
        private void BrowseCredentials()
        {
            // Browse picks from the data source engine; the other caller, the personal domain
            // mode, picks from the private vault engine.
            var connections = CurrentCredentialSourceMode == CredentialSourceMode.Browse ? EngineCurrencyManager.DataSourceEngine.CredentialsAndCredentialDataEntries : EngineCurrencyManager.PrivateVaultEngine.CredentialsAndCredentialDataEntries;

            // Anything other than a Connection, for example no pick, leaves the selection as it
            // was.
            if (ActionManager.BrowseCredentials(Engine, connections, Engine.DataSource.IsSealedLinkedCredentialsSupported) is Connection credential)
            {
                if (cbCredentials.Model is not ListStore store)
                {
                    return;
                }

                // Nothing changes when the picked credential is already the active row.
                if (cbCredentials.GetActiveIter(out var activeIter))
                {
                    var current = (Connection)store.GetValue(activeIter, COMBOBOX_COLUMN_VALUE);
                    if (credential.ID == current.ID)
                    {
                        return;
                    }
                }

                // Post-increment starts the scan at row 0; IterNthChild returns false past the
                // last row, so a credential not in the list leaves the selection unchanged.
                var index = 0;
                while (store.IterNthChild(out var iter, index++))
                {
                    var item = (Connection)store.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                    if (credential.ID == item.ID)
                    {
                        cbCredentials.SetActiveIter(iter);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes visibility and the dynamic-value link from the current mode, credential and
        /// pending description.
        /// </summary>
        private void SetControlStates()
        {
            // Hidden up front; it reappears below only when a description is shown.
            butClearCredentialDynamicValue.Visible = false;

            var mode = CurrentCredentialSourceMode;

            // Widgets in the size group are shown only for Embedded, where the login is typed in
            // by hand.
            sgSpecificCred.Widgets.ForEach(widget => widget.Visible = mode == CredentialSourceMode.Embedded);

            var credential = CurrentCredential;

            // With no selected credential the method stops here, leaving the dynamic-value link as
            // OnCredentialModeChanged set it.
            if (credential == null)
            {
                return;
            }

            // Browse asks about the identifier from CredentialConnectionID, which here is the
            // selected credential's ID; the personal domain mode asks about the selected
            // credential directly, with the extra flag set.
            var showDynamicValue = (mode == CredentialSourceMode.Browse && CredentialTypeManager.SupportCredentialDynamicValue(Engine, CredentialConnectionID)) ||
                                   (mode == CredentialSourceMode.CurrentUserMyPersonalDomainCredentials && CredentialTypeManager.SupportCredentialDynamicValue(Engine, credential.ID.ToString(), true));

            butCredentialDynamicValue.Visible = showDynamicValue;

            var str = UIResources.butCredentialDynamicValue;

            // The description replaces the default text only while the link is shown; escaping
            // keeps characters such as & from breaking the markup, so "A&B" becomes "A&amp;B".
            if (!string.IsNullOrEmpty(CredentialDynamicDescription) && showDynamicValue)
            {
                str = System.Security.SecurityElement.Escape(CredentialDynamicDescription);
                butClearCredentialDynamicValue.Visible = true;
            }

            // Rendered as a link so clicking it raises ActivateLink, handled by
            // OnCredentialDynamicParameter.
            butCredentialDynamicValue.Markup = "<a href=\"dummy\">" + str + "</a>";
        }

        private void OnPasswordGenerator(object sender, EventArgs args)
        {
            var password = UIManager.ShowPasswordGenerator(Engine, true, PasswordComplexityManager.GetPasswordComplexity(Engine, Connection.Security.PasswordComplexityId));
            // An empty or null result, as when the generator is closed, keeps the current
            // password.
            txtPassword.Password = !string.IsNullOrEmpty(password) ? password : txtPassword.Password;
        }

        /// <summary>
        /// Adjusts the credential controls to the new mode, reloads the list where one is used and
        /// refreshes the states.
        /// </summary>
        private void OnCredentialModeChanged(object sender, EventArgs args)
        {
            var mode = CurrentCredentialSourceMode;
            // cbCredentials (list of creds) need to be visible (in domain mode or personaldomain mode)
            cbCredentials.Visible = mode == CredentialSourceMode.Browse || mode == CredentialSourceMode.CurrentUserMyPersonalDomainCredentials;
            txtUserVaultSearch.Visible = mode == CredentialSourceMode.PrivateVaultBrowser;
            // The settings button shows only for modes that OnCredentialSettings handles.
            butCredentialSettings.Visible = mode == CredentialSourceMode.Browse || mode == CredentialSourceMode.ToBeDefined || mode == CredentialSourceMode.CurrentUser || mode == CredentialSourceMode.CurrentUserMyPersonalDomainCredentials || mode == CredentialSourceMode.PrivilegedAccount;
            butCredentialDynamicValue.Visible = false;
            // The box is shown whenever either of its children is.
            boxCreds.Visible = cbCredentials.Visible || txtUserVaultSearch.Visible;

            if (mode == CredentialSourceMode.Browse || mode == CredentialSourceMode.CurrentUserMyPersonalDomainCredentials)
            {
                LoadCredentials();
            }

            SetControlStates();
        }

        private void OnCredentialChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// Opens the editor that fits the mode: the picker for list modes, the embedded entry, or
        /// the user's personal credentials or privileged account; other modes do nothing.
        /// </summary>
        private void OnCredentialSettings(object sender, EventArgs args)
        {
            switch (CurrentCredentialSourceMode)
            {
                case CredentialSourceMode.Browse:
                case CredentialSourceMode.CurrentUserMyPersonalDomainCredentials:
                    BrowseCredentials();
                    break;
                case CredentialSourceMode.ToBeDefined:
                    EditEmbeddedCredentialEntry();
                    break;
                case CredentialSourceMode.CurrentUser:
                    ActionManager.EditMyPersonalCredentials(Engine);
                    break;
                case CredentialSourceMode.PrivilegedAccount:
                    ActionManager.EditMyPrivilegedAccount(Engine);
                    break;
            }
        }

        /// <summary>
        /// Runs before the default handler so it can mark the link as handled.
        /// </summary>
        [ConnectBefore]
        private void OnCredentialDynamicParameter(object sender, ActivateLinkArgs args)
        {
            // Setting RetVal true marks the activation as handled, so the link's href is not
            // opened.
            args.RetVal = true;
            CredentialDynamicParameterBrowseResult result;
            
            // In the personal domain mode the getter returns this fixed identifier, so the real
            // credential is the selected one, found in the private vault; other modes look it up
            // by identifier in the data source engine.
            if (CredentialConnectionID == "245A4245-48E7-4DF5-9C4C-11861D8E1F81")
            {
                result = CredentialTypeManager.BrowseDynamicValue(Engine, Connection, EngineCurrencyManager.PrivateVaultEngine.FindConnection(CurrentCredential?.ID.ToString() ?? string.Empty), CredentialDynamicValue, CredentialDynamicDescription);
            }
            else
            {
                result = CredentialTypeManager.BrowseDynamicValue(Engine, Connection, EngineCurrencyManager.DataSourceEngine.FindConnection(CredentialConnectionID), CredentialDynamicValue, CredentialDynamicDescription);
            }
           
            // A null result or one not confirmed keeps the pending value and description.
            if (result?.Result != true)
            {
                return;
            }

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

        /// <summary>
        /// Equivalent URLs are edited in a separate window and written straight to Connection, and
        /// only on Ok.
        /// </summary>
        private void OnEquivalentUrls(object sender, EventArgs args)
        {
            using (var win = new EquivalentUrlsWindow(Connection.DataEntry.EquivalentUrlItems, IsViewMode))
            {
                if ((ResponseType)win.Run() == ResponseType.Ok)
                {
                    Connection.DataEntry.EquivalentUrlItems = win.EquivalentUrlItems;
                }
            }
        }

        private void OnSecurityQuestions(object sender, EventArgs args)
        {
            // The window takes the connection itself; its return value is not used here.
            using (var ta = new WebDataEntrySecurityQuestionsWindow(Connection, IsViewMode))
            {
                ta.Run();
            }
        }

        /// <summary>
        /// Seeds the advanced window from Connection and copies every value back only when it
        /// closes with Ok.
        /// </summary>
        private void OnMoreSettings(object sender, EventArgs args)
        {
            using (var win = new WebAdvancedSettingsWindow(txtWebsite.Text, Connection, IsViewMode)
            {
                CustomControlItems = Connection.DataEntry.CustomAutoFillHtmlItems,
                WebBrowser = Connection.DataEntry.WebBrowserApplication,
                PrivateSessionMode = Connection.DataEntry.PrivateSession ? WebPrivateSessionMode.Enabled : WebPrivateSessionMode.Default,
                FormID = Connection.DataEntry.WebFormIdHtmlElementName,
                Username = Connection.DataEntry.WebUsernameHtmlElementName,
                Domain = Connection.DataEntry.WebDomainHtmlElementName,
                Password = Connection.DataEntry.WebPasswordHtmlElementName,
                OneTimePassword = Connection.DataEntry.WebOTPHtmlElementName,
                Submit = Connection.DataEntry.WebSubmitHtmlElementName
            })
            {
                if ((ResponseType)win.Run() == ResponseType.Ok)
                {
                    Connection.DataEntry.WebBrowserApplication = win.WebBrowser;
                    Connection.DataEntry.WebFormIdHtmlElementName = win.FormID;
                    Connection.DataEntry.WebUsernameHtmlElementName = win.Username;
                    Connection.DataEntry.WebDomainHtmlElementName = win.Domain;
                    Connection.DataEntry.WebPasswordHtmlElementName = win.Password;
                    Connection.DataEntry.WebOTPHtmlElementName = win.OneTimePassword;
                    Connection.DataEntry.WebSubmitHtmlElementName = win.Submit;
                    Connection.DataEntry.CustomAutoFillHtmlItems = win.CustomControlItems;
                    // The entry keeps the private session as its flag: set when Enabled is chosen.
                    // Like the other values here, it goes straight to Connection.
                    Connection.DataEntry.PrivateSession = win.PrivateSessionMode == WebPrivateSessionMode.Enabled;
                }
            }
        }

        /// <summary>
        /// Shows the widget only while the compare type is one of the two regex kinds, and hides it
        /// otherwise.
        /// </summary>
        private void btw(Widget widget)
        {
            widget.Visible = IsUsingRegex;
        }
    }
}
